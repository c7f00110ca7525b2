/*
 * A status record tied to a trip, opened at StartDate, with EndDate nullable. The Trip constructor
 * copies client, project and logging vessel from the trip and links back through the trip's Guid.
 * It also uses startDate for the created, modified and start dates, and the type defaults to
 * Transit. VesselStatusType is init-only, so it is fixed once the object is built.
 */
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;


namespace WatchfulModels
{
    public class VesselStatus : BaseModel, IUserLoggable, IClientProject, ISynchronizable
    {
        public VesselStatus()
        {
        }

        public VesselStatus(Trip trip, double latitude, double longitude, DateTime startDate, VesselStatusType vesselStatusType = VesselStatusType.Transit)

        {
            ClientId = trip.ClientId;
            ProjectId = trip.ProjectId;
            LoggedByMmsi = trip.LoggedByMmsi;
            TripGuid = trip.Guid;
            CreatedDate = startDate;
            ModifiedDate = startDate;
            StartDate = startDate;
            VesselStatusType = vesselStatusType;
            Latitude = latitude;
            Longitude = longitude;
        }

        public Guid TripGuid { get; set; }
        public VesselStatusType VesselStatusType { get; init; }
        public uint LoggedByMmsi { get; set; }
        /// <summary>
        /// The trip constructor does not set this, so it keeps its default value unless assigned.
        /// </summary>
        public DateTime DateTime { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public SyncState SyncState { get; set; }
        public int ClientId { get; set; }
        public int ProjectId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool Deleted { get; set; }
    }
}
