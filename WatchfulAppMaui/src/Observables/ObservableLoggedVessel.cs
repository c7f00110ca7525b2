/*
 * Wraps a LoggedVessel model in an ObservableObject so bindings see changes. Each getter reads the
 * model directly, and each setter writes through SetProperty, which raises change notification
 * only when the value differs. Date and Time are two views of the model's single DateTime field,
 * and setting one rebuilds the value from the other half. ReturnWrappedModel returns the same
 * model instance after marking its DateTime as local.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.Observables
{
    public class ObservableLoggedVessel : ObservableObject
    {
        /// <summary>
        /// Edits land directly in this instance, so whoever supplied the model sees every change,
        /// even without calling ReturnWrappedModel.
        /// </summary>
        private readonly LoggedVessel loggedVessel;

        public ObservableLoggedVessel(LoggedVessel loggedVessel)
        {
            this.loggedVessel = loggedVessel;
        }

        /// <summary>
        /// SetProperty compares the current model value with the new one and only runs the callback
        /// and raises PropertyChanged when they differ, so assigning the same MMSI twice notifies
        /// once.
        /// </summary>
        public uint MMSI
        {
            get => loggedVessel.MMSI;
            set => SetProperty(loggedVessel.MMSI, value, loggedVessel, (v, p) => v.MMSI = p);
        }

        public string Name
        {
            // The null-forgiving operator only silences compiler warnings; a null Name in the
            // model is still returned as null.
            get => loggedVessel.Name!;
            set => SetProperty(loggedVessel.Name!, value, loggedVessel, (v, p) => v.Name = p);
        }

        public string Description
        {
            get => loggedVessel.Description!;
            set => SetProperty(loggedVessel.Description!, value, loggedVessel, (v, p) => v.Description = p);
        }

        public ThreatRating ThreatRating
        {
            get => loggedVessel.ThreatRating;
            set => SetProperty(loggedVessel.ThreatRating, value, loggedVessel, (v, p) => v.ThreatRating = p);
        }

        public TargetMethod TargetMethod
        {
            get => loggedVessel.TargetMethod;
            set => SetProperty(loggedVessel.TargetMethod, value, loggedVessel, (v, p) => v.TargetMethod = p);
        }

        public TypeOfVessel TypeOfVessel
        {
            get => loggedVessel.TypeOfVessel;
            set => SetProperty(loggedVessel.TypeOfVessel, value, loggedVessel, (v, p) => v.TypeOfVessel = p);
        }

        /// <summary>
        /// Date and Time both read and write loggedVessel.DateTime; setting Date keeps the stored
        /// time of day, so a value at 14:30 stays at 14:30 when moved to another day.
        /// </summary>
        public DateOnly Date
        {
            get => DateOnly.FromDateTime(loggedVessel.DateTime);
            // ToDateTime builds a value of unspecified kind, so after any Date or Time change the
            // stored kind stays unspecified until ReturnWrappedModel sets it.
            set => SetProperty(loggedVessel.DateTime, value.ToDateTime(Time), loggedVessel, (v, p) => v.DateTime = p);
        }

        public TimeOnly Time
        {
            get => TimeOnly.FromDateTime(loggedVessel.DateTime);
            // Setting Time combines the new time with the current Date, so the day stays the same;
            // the change notification is raised under the name Time only.
            set => SetProperty(loggedVessel.DateTime, Date.ToDateTime(value), loggedVessel, (v, p) => v.DateTime = p);
        }

        public double TargetLatitude
        {
            get => loggedVessel.Latitude;
            set => SetProperty(loggedVessel.Latitude, value, loggedVessel, (v, p) => v.Latitude = p);
        }

        public double TargetLongitude
        {
            get => loggedVessel.Longitude;
            set => SetProperty(loggedVessel.Longitude, value, loggedVessel, (v, p) => v.Longitude = p);
        }

        public double OwnLatitude
        {
            get => loggedVessel.OwnLatitude;
            set => SetProperty(loggedVessel.OwnLatitude, value, loggedVessel, (v, p) => v.OwnLatitude = p);
        }

        public double OwnLongitude
        {
            get => loggedVessel.OwnLongitude;
            set => SetProperty(loggedVessel.OwnLongitude, value, loggedVessel, (v, p) => v.OwnLongitude = p);
        }

        public double TargetSpeedOverGround
        {
            get => loggedVessel.TargetSpeedOverGround;
            set => SetProperty(loggedVessel.TargetSpeedOverGround, value, loggedVessel, (v, p) => v.TargetSpeedOverGround = p);
        }

        public double TargetCourseOverGround
        {
            get => loggedVessel.TargetCourseOverGround;
            set => SetProperty(loggedVessel.TargetCourseOverGround, value, loggedVessel, (v, p) => v.TargetCourseOverGround = p);
        }

        public double OwnSpeedOverGround
        {
            get => loggedVessel.OwnSpeedOverGround;
            set => SetProperty(loggedVessel.OwnSpeedOverGround, value, loggedVessel, (v, p) => v.OwnSpeedOverGround = p);
        }

        public double OwnCourseOverGround
        {
            get => loggedVessel.OwnCourseOverGround;
            set => SetProperty(loggedVessel.OwnCourseOverGround, value, loggedVessel, (v, p) => v.OwnCourseOverGround = p);
        }

        public double DistanceToAsset
        {
            get => loggedVessel.DistanceToAsset;
            set => SetProperty(loggedVessel.DistanceToAsset, value, loggedVessel, (v, p) => v.DistanceToAsset = p);
        }

        public double BearingToAsset
        {
            get => loggedVessel.BearingToAsset;
            set => SetProperty(loggedVessel.BearingToAsset, value, loggedVessel, (v, p) => v.BearingToAsset = p);
        }

        public double CpaToAsset
        {
            get => loggedVessel.CpaToAsset;
            set => SetProperty(loggedVessel.CpaToAsset, value, loggedVessel, (v, p) => v.CpaToAsset = p);
        }

        public double TcpaToAsset
        {
            get => loggedVessel.TcpaToAsset;
            set => SetProperty(loggedVessel.TcpaToAsset, value, loggedVessel, (v, p) => v.TcpaToAsset = p);
        }

        public double KilometerPoints
        {
            get => loggedVessel.KilometerPoints;
            set => SetProperty(loggedVessel.KilometerPoints, value, loggedVessel, (v, p) => v.KilometerPoints = p);
        }

        /// <summary>
        /// Returns the models that is used to wrap, which has the ability to cause INotifyPropertyChanged where it is implemented
        /// </summary>
        /// <returns>Wrapped model</returns>
        public LoggedVessel ReturnWrappedModel()
        {
            // SpecifyKind relabels the stored value as local without moving its clock time, so
            // 14:30 unspecified becomes 14:30 local; each call changes the wrapped model itself.
            loggedVessel.DateTime = DateTime.SpecifyKind(loggedVessel.DateTime, DateTimeKind.Local);
            return loggedVessel;
        }
    }
}
