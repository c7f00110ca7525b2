/*
 * Backs the map popup used to log a vessel sighting: a new entry from a tapped map point or a live
 * tracked target, or a record that was already saved. One of the TrySetSelected overloads must run
 * first. It builds or adopts a LoggedVessel, stores it in selectedLoggedVessel, sets the header
 * and visibility flags, and copies its values into the text-based validatable form fields. Save
 * validates every field and writes the form back into that same LoggedVessel. It then recomputes
 * distance, bearing, CPA and TCPA against the project's active area and asks for confirmation when
 * own vessel and target are more than 20 km apart. Finally it stores the record through the local
 * repository, closes the popup and refreshes the map entity list, while Delete removes the record
 * after confirmation and Edit posts a request on the event hub to reopen it in edit mode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.CPA;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.CPAFunctions;

namespace WatchfulAppMaui.ViewModels.MapPopups;
public partial class SelectedLoggedVesselViewModel : MapPopupViewModel
{
    #region Constants


    /// <summary>
    /// Kilometre threshold for the own-vessel-to-target distance checked in Save; only strictly
    /// greater values prompt for confirmation, so a target exactly 20 km away saves without asking.
    /// </summary>
    private const double maximumKmsOfTarget = 20;


    /// <summary>
    /// Default value for the view component Header.
    /// </summary>
    private const string defaultHeaderTitle = "Logging new Visual Target";

    #endregion

    #region Attributes

    /// <summary>
    /// The ObservableProperty attribute generates a public IsDeleteButtonVisible property with
    /// change notification; it is false for both new-entry paths and true only when a saved record
    /// is opened.
    /// </summary>
    [ObservableProperty]
    private bool isDeleteButtonVisible;

    /// <summary>
    /// Generated CanOwnPositionBeChanged property; true only for entries started from a map point,
    /// false for live targets and saved records, whose own position comes from the data.
    /// </summary>
    [ObservableProperty]
    private bool canOwnPositionBeChanged = true;

    /// <summary>
    /// Generated IsCpaAndTcpaVisible property; hidden for map-point entries, whose CPA is computed
    /// with zero speed and course, and shown for live targets and saved records.
    /// </summary>
    [ObservableProperty]
    private bool isCpaAndTcpaVisible = true;


    #endregion

    #region Bindable Form Fields

    /// <summary>
    /// Name of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> VesselName { get; set; } = new();


    /// <summary>
    /// MMSI of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> MMSI { get; set; } = new();


    /// <summary>
    /// Description/Additional notes of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> Description { get; set; } = new();

    /// <summary>
    /// Target Course over Ground of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> TargetCourseOverGround { get; set; } = new();


    /// <summary>
    /// Target Speed Over Ground of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> TargetSpeedOverGround { get; set; } = new();

    /// <summary>
    /// Own Vessel Course Over Ground of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> OwnCourseOverGround { get; set; } = new();

    /// <summary>
    /// Own Vessel Speed Over Ground of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> OwnSpeedOverGround { get; set; } = new();

    /// <summary>
    /// Target Method of the Asset to be logged.
    /// </summary>
    public ValidatableObject<TargetMethod> SelectedTargetMethod { get; set; } = new();


    /// <summary>
    /// Threat Rating of the Asset to be logged.
    /// </summary>
    public ValidatableEnumPickerItem<ThreatRating> SelectedThreatRating { get; set; } = new(ThreatRating.Pending);


    /// <summary>
    /// Type of Vessel of the Asset to be logged.
    /// </summary>
    public ValidatableEnumPickerItem<TypeOfVessel> SelectedTypeOfVessel { get; set; } = new(TypeOfVessel.Vessel);


    /// <summary>
    /// Selected Date  of the Asset to be logged.
    /// </summary>
    public ValidatableObject<DateOnly> SelectedDate { get; set; } = new();


    /// <summary>
    /// Selected Time  of the Asset to be logged.
    /// </summary>
    public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new();


    /// <summary>
    /// Latitude of the position of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> TargetLatitude { get; set; } = new();


    /// <summary>
    /// Longitude of the position of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> TargetLongitude { get; set; } = new();


    /// <summary>
    /// Latitude of the position of the Own Vessel at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> OwnLatitude { get; set; } = new();


    /// <summary>
    /// Longitude of the position of the Own Vessel at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> OwnLongitude { get; set; } = new();


    /// <summary>
    /// Distance to the Active Area at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> DistanceToAsset { get; set; } = new();


    /// <summary>
    /// Bearing from the Own Vessel at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> BearingToAsset { get; set; } = new();


    /// <summary>
    /// Closest point of Approach to the Own Vessel at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> CpaToAsset { get; set; } = new();


    /// <summary>
    /// Time until the Closest point of Approach to the Own Vessel at the time the Asset is to be logged.
    /// </summary>
    public ValidatableObject<string> TcpaToAsset { get; set; } = new();


    /// <summary>
    /// Kilometer Point of the Asset to be logged.
    /// </summary>
    public ValidatableObject<string> KilometerPoints { get; set; } = new();

    #endregion

    #region Attributes

    private readonly OwnVesselService ownVesselService;
    private readonly UserState userState;
    private readonly IClientProjectService clientProjectService;

    private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
    /// <summary>
    /// Its RefreshCommand is executed after each successful save or delete so the map list shows
    /// the change.
    /// </summary>
    private readonly MapEntityListViewModel mapEntitiesListViewModel;
    private readonly ILogger<SelectedLoggedVesselViewModel> logger;

    /// <summary>
    /// The record being created or edited. Every TrySetSelected overload sets it, Save, Delete and
    /// Edit act on it, and CopyBindableProperties overwrites it in place; while it is null, Save
    /// shows the client and project message and Delete shows the login message.
    /// </summary>
    private LoggedVessel? selectedLoggedVessel;
    #endregion

    #region Constructors
    public SelectedLoggedVesselViewModel(
        OwnVesselService ownVesselService,
        WatchfulCore.EventHubs.AppEvents.AppEventHub appEventHub,
        UserState userState,
        IClientProjectService clientProjectService,
        LocalLoggedVesselsRepository localLoggedVesselsRepository,
        MapEntityListViewModel mapEntitiesListViewModel,
        ILogger<SelectedLoggedVesselViewModel> logger
    )
        : base(appEventHub, defaultHeaderTitle)
    {
        this.localLoggedVesselsRepository = localLoggedVesselsRepository;
        this.ownVesselService = ownVesselService;
        this.userState = userState;
        this.clientProjectService = clientProjectService;
        this.mapEntitiesListViewModel = mapEntitiesListViewModel;
        this.logger = logger;

        // Rules are appended to each field's list once per instance; calling AddValidationRules a
        // second time would register every rule twice.
        AddValidationRules();
    }

    #endregion

    #region Validation Methods


    /// <summary>
    /// Attaches rules only to the name, description, course, speed and picker fields; the other
    /// form fields receive no rules from this method.
    /// </summary>
    private void AddValidationRules()
    {
        VesselName.Validations.Add(new IsRequiredRule<string>());
        // The name must be present and 3 to 30 characters long, so "Ace" passes and "Al" fails the
        // minimum.
        VesselName.Validations.Add(new IsMinimumLengthValidRule<string> { MinimumLength = 3 });
        VesselName.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = 30 });


        Description.Validations.Add(new IsRequiredRule<string>());
        Description.Validations.Add(new IsMinimumLengthValidRule<string> { MinimumLength = minDescriptionChars });
        Description.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = maxDescriptionChars });


        // Courses must be decimal text from 0 to 360; the six-character cap still allows a value
        // such as "359.99", and the own-course field below repeats the same four rules.
        TargetCourseOverGround.Validations.Add(new IsRequiredRule<string>());
        TargetCourseOverGround.Validations.Add(new IsDecimalRule<string>());
        TargetCourseOverGround.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = 6 });
        TargetCourseOverGround.Validations.Add(new IsDecimalValueValidRule<string>(0, 360, 2));


        // Speeds must be decimal text from 0 to 99.99; the five-character cap matches the widest
        // in-range value "99.99", while "100" fits the length but fails the range rule. The
        // own-speed field below repeats these rules.
        TargetSpeedOverGround.Validations.Add(new IsRequiredRule<string>());
        TargetSpeedOverGround.Validations.Add(new IsDecimalRule<string>());
        TargetSpeedOverGround.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = 5 });
        TargetSpeedOverGround.Validations.Add(new IsDecimalValueValidRule<string>(0, 99.99, 2));


        OwnCourseOverGround.Validations.Add(new IsRequiredRule<string>());
        OwnCourseOverGround.Validations.Add(new IsDecimalRule<string>());
        OwnCourseOverGround.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = 6 });
        OwnCourseOverGround.Validations.Add(new IsDecimalValueValidRule<string>(0, 360, 2));


        OwnSpeedOverGround.Validations.Add(new IsRequiredRule<string>());
        OwnSpeedOverGround.Validations.Add(new IsDecimalRule<string>());
        OwnSpeedOverGround.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = 5 });
        OwnSpeedOverGround.Validations.Add(new IsDecimalValueValidRule<string>(0, 99.99, 2));

        // Picker fields keep a separate validation list; the message given here is what the rule
        // reports for an invalid selection.
        SelectedThreatRating.EnumPickerValidations.Add(
            new IsEnumPickerItemValidRule<ThreatRating>("This field is required")
        );

        SelectedTypeOfVessel.EnumPickerValidations.Add(
            new IsEnumPickerItemValidRule<TypeOfVessel>("This field is required")
        );
    }


    /// <summary>
    /// Each Validate call is stored in its own variable before the results are combined, so every
    /// field refreshes its error state; chaining the calls with &amp;&amp; would stop at the first
    /// failure and leave later fields showing stale results.
    /// </summary>
    private bool IsFormValid()
    {
        bool isVesselNameValid = VesselName.Validate();
        bool isMMSIValid = MMSI.Validate();
        bool isDescriptionValid = Description.Validate();

        bool isSelectedThreatRatingValid = SelectedThreatRating.Validate();
        bool isSelectedTargetMethodValid = SelectedTargetMethod.Validate();
        bool isSelectedTypeOfVesselValid = SelectedTypeOfVessel.Validate();

        bool isSelectedDateValid = SelectedDate.Validate();
        bool isSelectedTimeValid = SelectedTime.Validate();

        bool isTargetLatitudeValid = TargetLatitude.Validate();
        bool isTargetLongitudeValid = TargetLongitude.Validate();

        bool isOwnLatitudeValid = OwnLatitude.Validate();
        bool isOwnLongitudeValid = OwnLongitude.Validate();

        bool isTargetSpeedOverGroundValid = TargetSpeedOverGround.Validate();
        bool isTargetCourseOverGroundValid = TargetCourseOverGround.Validate();

        bool isOwnSpeedOverGroundValid = OwnSpeedOverGround.Validate();
        bool isOwnCourseOverGroundValid = OwnCourseOverGround.Validate();

        return isVesselNameValid && isMMSIValid &&
            isDescriptionValid && isSelectedThreatRatingValid &&
            isSelectedTargetMethodValid && isSelectedTypeOfVesselValid &&
            isSelectedDateValid && isSelectedTimeValid &&
            isTargetLatitudeValid && isTargetLongitudeValid &&
            isOwnLatitudeValid && isOwnLongitudeValid &&
            isTargetSpeedOverGroundValid && isTargetCourseOverGroundValid &&
            isOwnSpeedOverGroundValid && isOwnCourseOverGroundValid;
    }
    #endregion

    #region Relay Commands

    /// <summary>
    /// The toolkit exposes this as ValidateCommand; it runs the full check only to refresh the
    /// error displays and ignores the result.
    /// </summary>
    [RelayCommand]
    public void Validate()
    {
        IsFormValid();
    }


    /// <summary>
    /// Save method for the View Component.
    /// </summary>
    /// <remarks>
    /// Relay Command makes the event subscriptions unnecessary.
    /// </remarks>
    /// <returns>A Task.</returns>
    [RelayCommand]
    public async Task Save()
    {
        string messageResponse = "";
        // Login is checked first, so a logged-out user gets no form validation at all.
        if (!userState.IsLoggedIn)
        {

            messageResponse = "Please login first.";

            Application.Current?.MainPage?.DisplayAlert("Error",
                                                         messageResponse,
                                                         "Ok");
            logger.LogError(messageResponse);
            return;
        }

        // Both ids come from the current client-project selection; a null ClientProjectUser leaves
        // both null and routes to the else branch.
        int? clientId = clientProjectService.ClientProjectUser?.ClientId;
        int? projectId = clientProjectService.ClientProjectUser?.ProjectId;

        // A null selected record also lands in the else branch, which shows the same client and
        // project message.
        if (clientId != null && projectId != null && selectedLoggedVessel != null)
        {
            if (!IsFormValid())
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK");
                return;
            }

            try
            {
                // Writes the form into selectedLoggedVessel and recomputes the derived values. It
                // throws InvalidOperationException for zero positions, all-zero motion on
                // non-visual targets or a missing active area; a failed parse of any numeric text
                // throws a different exception, which the second catch handles.
                CopyBindableProperties(clientId.Value, projectId.Value);
                // Measured from the values just copied, so edited own or target coordinates count;
                // the "K" unit keeps the result comparable with the kilometre threshold shown in
                // the prompt.
                var distanceOwnVesselToTarget = Geographic.Distance(
                    selectedLoggedVessel.OwnLatitude,
                    selectedLoggedVessel.OwnLongitude,
                    selectedLoggedVessel.Latitude,
                    selectedLoggedVessel.Longitude,
                    "K"
                );

                // A distance of 25.4 km exceeds 20, so the user must confirm, while 12 km skips
                // the prompt and saves directly. Cancelling returns with the popup open and the
                // record changed in memory but not stored.
                if (distanceOwnVesselToTarget > maximumKmsOfTarget)
                {
                    bool isConfirmed = await Application.Current.MainPage
                        .DisplayAlert("",
                                      $"Distance between Own Vessel and Target is more than {maximumKmsOfTarget}KM ({distanceOwnVesselToTarget}KM).\n"
                                      + $"Are you sure you want to save?",
                                      "Yes",
                                      "Cancel");

                    if (!isConfirmed)
                    {
                        return;
                    }
                    await this.SaveVessel(selectedLoggedVessel);
                    return;
                }


                await this.SaveVessel(selectedLoggedVessel);
            }
            catch (InvalidOperationException ioe)
            {
                logger.LogError(ioe, ioe.Message);
                Application.Current?.MainPage?.DisplayAlert("Error",
                                                           ioe.Message,
                                                           "OK");

                return;
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
                Application.Current?.MainPage?.DisplayAlert("Error",
                                                         "There was an error while trying to save the item. Please try again.",
                                                         "OK");
            }
        }
        else
        {
            messageResponse = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(messageResponse);
            Application.Current?.MainPage?.DisplayAlert("Error",
                                                         messageResponse,
                                                         "Ok");
        }
    }

    /// <summary>
    /// The record is stored before the popup closes and the list refreshes, so the refresh runs
    /// after the write has completed; the success alert is not awaited.
    /// </summary>
    private async Task SaveVessel(LoggedVessel loggedVessel)
    {
        await localLoggedVesselsRepository.SaveAsync(loggedVessel);
        await ClosePopup();
        mapEntitiesListViewModel.RefreshCommand.Execute(null);
        Application.Current?.MainPage?.DisplayAlert("Success", $"Logged Vessel saved.", "OK");
    }


    /// <summary>
    /// Delete method for the View Component.
    /// </summary>
    /// <remarks>
    /// Relay Command makes the event subscriptions unnecessary.
    /// </remarks>
    /// <returns>A Task.</returns>
    [RelayCommand]
    public async Task Delete()
    {
        // Requires a user object rather than the IsLoggedIn flag that Save checks; a null selected
        // record also shows the login message.
        if (userState.User != null && selectedLoggedVessel != null)
        {
            // The prompt names the record by its MapListDescription; declining leaves everything
            // unchanged.
            bool isConfirmed = await Application.Current.MainPage
                    .DisplayAlert("",
                                  "Are you sure you want to delete \"" + selectedLoggedVessel.MapListDescription + "\"?",
                                  "Yes",
                                  "Cancel");
            if (isConfirmed)
            {
                try
                {
                    // Follows the same order as SaveVessel: delete, close, refresh the list, then
                    // report success.
                    await localLoggedVesselsRepository.DeleteAsync(selectedLoggedVessel);
                    await ClosePopup();
                    mapEntitiesListViewModel.RefreshCommand.Execute(null);
                    Application.Current?.MainPage?.DisplayAlert("Success",
                                                                $"Logged Vessel deleted.",
                                                                "OK");
                }
                catch (Exception e)
                {
                    logger.LogError(e, e.Message);
                    Application.Current?.MainPage?.DisplayAlert("Error",
                                                                "There was an error while trying to remove the item. Please try again.",
                                                                "OK");
                }
            }
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "You must be logged in to perform this action.", "OK");
        }
    }



    /// <summary>
    /// Edit Method for the View Component.
    /// </summary>
    /// <remarks>
    /// Relay Command makes the event subscriptions unnecessary.
    /// </remarks>
    /// <returns>A Task</returns>
    [RelayCommand]
    public async Task Edit()
    {
        // The request carries the current selection as it stands, which is null if no
        // TrySetSelected overload has run.
        var loggedVesselCopy = selectedLoggedVessel;
        // Reopens the currently selected record in the edit popup.
        await eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(MapPopupMode.EditLoggedVessel, loggedVesselCopy));
    }

    /// <summary>
    /// Sets the selected Vessel to the Own Vessel Position.
    /// </summary>
    [RelayCommand]
    public void SetOwnPosition()
    {
        // Copies the live own-vessel position into the form as text; nothing is written to
        // selectedLoggedVessel until Save copies the form back.
        if (ownVesselService.OwnVessel != null)
        {
            var ownVessel = ownVesselService.OwnVessel;
            OwnLatitude.Value = ownVessel.Latitude.ToString();
            OwnLongitude.Value = ownVessel.Longitude.ToString();
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", $"Unable to find Own Vessel.", "Ok");
        }
    }


    #endregion

    #region Setters for Logging Data

    /// <summary>
    /// Sets the Selected Object.
    /// </summary>
    public override void TrySetSelected(double latitude, double longitude)
    {
        // Entry from a tapped map point. It needs an own vessel whose latitude and longitude are
        // both nonzero and an active area; otherwise it throws InvalidOperationException with the
        // own-vessel message, even when only the area is missing.
        var ownVessel = ownVesselService.OwnVessel;
        var projectArea = clientProjectService.ClientProjectUser?.ActiveArea;
        if (ownVessel != null && projectArea != null
            && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            IsDeleteButtonVisible = false;
            LoggedVessel loggedVessel = new LoggedVessel(ref ownVessel, latitude, longitude);

            // Distance and bearing to the active area use the "N" unit, unlike the "K" unit Save
            // uses for its own-vessel distance threshold.
            ActiveAreaDistanceBearing activeAreaDistanceBearing = Interactions.DistanceToActiveArea(projectArea.AreaGeometry, longitude, latitude, "N");
            loggedVessel.DistanceToAsset = activeAreaDistanceBearing.GetDistance(2);
            loggedVessel.BearingToAsset = activeAreaDistanceBearing.GetBearing(2);

            // Speed and course are passed as 0, treating the picked point as stationary; the
            // resulting CPA and TCPA are stored but hidden by IsCpaAndTcpaVisible below.
            GuardAreaCPA guardAreaCPA = GuardAreaCPAFunctions.GetActiveAreaCPA(
                projectArea.AreaGeometry,
                longitude,
                latitude,
                loggedVessel.DistanceToAsset,
                0,
                0);
            loggedVessel.TcpaToAsset = guardAreaCPA.Time;
            loggedVessel.CpaToAsset = guardAreaCPA.Distance;

            HeaderTitle = defaultHeaderTitle;
            selectedLoggedVessel = loggedVessel;
            // BindDefaultValues resets the threat rating and vessel type pickers to their defaults
            // instead of reading them from the record.
            BindDefaultValues(loggedVessel);
            CanOwnPositionBeChanged = true;

            IsCpaAndTcpaVisible = false;

        }
        else
        {
            throw new InvalidOperationException("Unable to find own vessel");
        }
    }

    /// <summary>
    /// Opens a saved record. The cast throws InvalidCastException for any entity that is not a
    /// LoggedVessel; the header takes the entity's list description and the delete button is shown.
    /// </summary>
    public override void TrySetSelected(IMapEntity entity)
    {
        HeaderTitle = entity.MapListDescription;
        IsDeleteButtonVisible = true;
        CanOwnPositionBeChanged = false;
        IsCpaAndTcpaVisible = true;
        selectedLoggedVessel = (LoggedVessel)entity;
        BindEntityValues((LoggedVessel)entity);
    }

    public void TrySetSelected(Vessel vessel)
    {
        // Entry from a live tracked target. It applies the same own-vessel check as the map
        // overload, but no active area is read here.
        var ownVessel = ownVesselService.OwnVessel;
        if (ownVessel != null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            // A target whose latitude and longitude are both exactly 0 is logged and rejected with
            // ArgumentException; a single zero coordinate is allowed.
            if (vessel.Latitude == 0 && vessel.Longitude == 0)
            {
                this.logger.LogError($"[LOGGING_VESSEL_POSITION_ERROR]: MMSI:{vessel.MMSI} " +
                    $"Lat:{vessel.Latitude} Lon:{vessel.Longitude}");
                throw new ArgumentException("Vessel must have a valid position. Please try to reacquire the target or"
                    + " contact the software provider");
            }
            // A target is rejected only when speed, course, distance and TCPA are all 0; for
            // example speed 0, course 0 and distance 1.2 passes.
            if (vessel.SpeedOverGround == 0 && vessel.CourseOverGround == 0
               && vessel.ActiveAreaDistanceBearing.GetDistance(2) == 0
               && vessel.GuardAreaCPA.Time == 0)
            {
                this.logger.LogError($"[LOGGING_VESSEL_ARGUMENTS_ERROR]: " +
                    $"MMSI:{vessel.MMSI} " +
                    $"Lat:{vessel.Latitude} " +
                    $"Long:{vessel.Longitude} " +
                    $"Sog:{vessel.SpeedOverGround} " +
                    $"Cog:{vessel.CourseOverGround} " +
                    $"Distance:{vessel.ActiveAreaDistanceBearing.GetDistance(2)}" +
                    $"Tcpa: {vessel.GuardAreaCPA.Time}");
                throw new ArgumentException("Vessel must have valid arguments to be logged. Please try to reacquire the target"
                    + " or contact the software provider");
            }


            IsDeleteButtonVisible = false;
            CanOwnPositionBeChanged = false;

            IsCpaAndTcpaVisible = true;

            // Own position and motion are copied from the live own vessel at this moment, and the
            // form keeps them locked because CanOwnPositionBeChanged is false.
            LoggedVessel loggedVessel = new LoggedVessel(vessel, ownVessel.MMSI);
            loggedVessel.OwnLatitude = ownVessel.Latitude;
            loggedVessel.OwnLongitude = ownVessel.Longitude;
            loggedVessel.OwnCourseOverGround = ownVessel.CourseOverGround;
            loggedVessel.OwnSpeedOverGround = ownVessel.SpeedOverGround;

            // ARPA targets are logged with the Arpa method and every other live target with Ais.
            if (vessel.IsARPA)
            {
                loggedVessel.TargetMethod = TargetMethod.Arpa;
            }
            else
            {
                loggedVessel.TargetMethod = TargetMethod.Ais;
            }

            HeaderTitle = "Logging " + vessel.Name;

            selectedLoggedVessel = loggedVessel;

            BindDefaultValues(loggedVessel);
        }
        else
        {
            throw new InvalidOperationException("Unable to find own vessel");
        }
    }
    #endregion

    #region Bind Selected Object Data

    /// <summary>
    /// Fills the form from a saved record, including its stored threat rating and vessel type.
    /// </summary>
    private void BindEntityValues(LoggedVessel loggedVessel)
    {
        MMSI.Value = loggedVessel.MMSI.ToString();
        VesselName.Value = loggedVessel.Name;
        Description.Value = loggedVessel.Description;

        SelectedTargetMethod.Value = loggedVessel.TargetMethod;
        SelectedThreatRating.SetBindableValue(loggedVessel.ThreatRating);
        SelectedTypeOfVessel.SetBindableValue(loggedVessel.TypeOfVessel);

        // The stored timestamp is split into local date and time fields, and
        // CopyBindableProperties reverses this: 12:30 UTC shows as 14:30 on a UTC+2 device, and
        // saving 14:30 stores 12:30 UTC.
        SelectedDate.Value = DateOnly.FromDateTime(loggedVessel.DateTime.ToLocalTime());
        SelectedTime.Value = TimeOnly.FromDateTime(loggedVessel.DateTime.ToLocalTime());

        TargetLatitude.Value = loggedVessel.Latitude.ToString();
        TargetLongitude.Value = loggedVessel.Longitude.ToString();

        OwnLatitude.Value = loggedVessel.OwnLatitude.ToString();
        OwnLongitude.Value = loggedVessel.OwnLongitude.ToString();

        TargetSpeedOverGround.Value = loggedVessel.TargetSpeedOverGround.ToString();
        TargetCourseOverGround.Value = loggedVessel.TargetCourseOverGround.ToString();

        OwnSpeedOverGround.Value = loggedVessel.OwnSpeedOverGround.ToString();
        OwnCourseOverGround.Value = loggedVessel.OwnCourseOverGround.ToString();

        DistanceToAsset.Value = loggedVessel.DistanceToAsset.ToString();
        BearingToAsset.Value = loggedVessel.BearingToAsset.ToString();
        // CPA and TCPA are formatted for display only; CopyBindableProperties never reads these
        // two fields back and recomputes both values instead.
        CpaToAsset.Value = CPA.DCPAToString(loggedVessel.TcpaToAsset, loggedVessel.CpaToAsset);
        TcpaToAsset.Value = CPA.TCPAToString(loggedVessel.TcpaToAsset);

        KilometerPoints.Value = loggedVessel.KilometerPoints.ToString();
    }

    /// <summary>
    /// Matches BindEntityValues except that the two pickers are reset to their defaults; both
    /// new-entry paths use it.
    /// </summary>
    private void BindDefaultValues(LoggedVessel loggedVessel)
    {
        MMSI.Value = loggedVessel.MMSI.ToString();
        VesselName.Value = loggedVessel.Name;
        Description.Value = loggedVessel.Description;

        SelectedTargetMethod.Value = loggedVessel.TargetMethod;
        SelectedThreatRating.SetDefault();
        SelectedTypeOfVessel.SetDefault();

        SelectedDate.Value = DateOnly.FromDateTime(loggedVessel.DateTime.ToLocalTime());
        SelectedTime.Value = TimeOnly.FromDateTime(loggedVessel.DateTime.ToLocalTime());

        TargetLatitude.Value = loggedVessel.Latitude.ToString();
        TargetLongitude.Value = loggedVessel.Longitude.ToString();

        OwnLatitude.Value = loggedVessel.OwnLatitude.ToString();
        OwnLongitude.Value = loggedVessel.OwnLongitude.ToString();

        TargetSpeedOverGround.Value = loggedVessel.TargetSpeedOverGround.ToString();
        TargetCourseOverGround.Value = loggedVessel.TargetCourseOverGround.ToString();

        OwnSpeedOverGround.Value = loggedVessel.OwnSpeedOverGround.ToString();
        OwnCourseOverGround.Value = loggedVessel.OwnCourseOverGround.ToString();

        DistanceToAsset.Value = loggedVessel.DistanceToAsset.ToString();
        BearingToAsset.Value = loggedVessel.BearingToAsset.ToString();
        CpaToAsset.Value = CPA.DCPAToString(loggedVessel.TcpaToAsset, loggedVessel.CpaToAsset);
        TcpaToAsset.Value = CPA.TCPAToString(loggedVessel.TcpaToAsset);

        KilometerPoints.Value = loggedVessel.KilometerPoints.ToString();
        
    }
    #endregion

    #region Bind Form Data to Object

    /// <summary>
    /// Writes every editable field into selectedLoggedVessel in place, then checks positions and
    /// motion, then recomputes distance, bearing, CPA and TCPA against the active area. The object
    /// is changed before any check can throw, so a failed save leaves the in-memory record partly
    /// updated.
    /// </summary>
    private void CopyBindableProperties(int clientId, int projectId)
    {
        // Each Parse uses the current culture and throws on blank or malformed text, which Save
        // reports with its generic message; the MMSI must fit an unsigned 32-bit integer.
        selectedLoggedVessel.MMSI = uint.Parse(MMSI.Value);
        selectedLoggedVessel.Name = VesselName.Value;
        selectedLoggedVessel.Description = Description.Value;
        selectedLoggedVessel.ThreatRating = SelectedThreatRating.Value;
        selectedLoggedVessel.TargetMethod = SelectedTargetMethod.Value;
        selectedLoggedVessel.TypeOfVessel = SelectedTypeOfVessel.Value;
        // The picked date and time are combined, marked as local, and converted to UTC for
        // storage.
        selectedLoggedVessel.DateTime = DateTime.SpecifyKind(SelectedDate.Value.ToDateTime(SelectedTime.Value), DateTimeKind.Local).ToUniversalTime();
        selectedLoggedVessel.Latitude = double.Parse(TargetLatitude.Value);
        selectedLoggedVessel.Longitude = double.Parse(TargetLongitude.Value);
        selectedLoggedVessel.OwnLatitude = double.Parse(OwnLatitude.Value);
        selectedLoggedVessel.OwnLongitude = double.Parse(OwnLongitude.Value);
        selectedLoggedVessel.TargetSpeedOverGround = double.Parse(TargetSpeedOverGround.Value);
        selectedLoggedVessel.TargetCourseOverGround = double.Parse(TargetCourseOverGround.Value);
        selectedLoggedVessel.OwnSpeedOverGround = double.Parse(OwnSpeedOverGround.Value);
        selectedLoggedVessel.OwnCourseOverGround = double.Parse(OwnCourseOverGround.Value);
        // These two parsed values are replaced below by the recomputation, but text that cannot be
        // parsed here still stops the save.
        selectedLoggedVessel.DistanceToAsset = double.Parse(DistanceToAsset.Value);
        selectedLoggedVessel.BearingToAsset = double.Parse(BearingToAsset.Value);

        selectedLoggedVessel.KilometerPoints = double.Parse(KilometerPoints.Value);

        // A target or own position with both coordinates exactly 0 is rejected.
        if ((selectedLoggedVessel.Latitude == 0 && selectedLoggedVessel.Longitude == 0)
           || (selectedLoggedVessel.OwnLatitude == 0 && selectedLoggedVessel.OwnLongitude == 0))
        {
            this.logger.LogError($"[LOGGING_VESSEL_POSITION_ERROR]: {selectedLoggedVessel}");
            throw new InvalidOperationException("Latitude and Longitude have invalid values. Please try again or contact the software provider.");
        }

        // TcpaToAsset here still holds the value from before this save's recomputation. All-zero
        // motion is accepted for Visual targets, so a visual sighting with speed 0 and course 0
        // still saves.
        if (selectedLoggedVessel.TargetSpeedOverGround == 0
           && selectedLoggedVessel.TargetCourseOverGround == 0
           && selectedLoggedVessel.TcpaToAsset == 0
           && selectedLoggedVessel.DistanceToAsset == 0
           && selectedLoggedVessel.TargetMethod != TargetMethod.Visual)
        {
            this.logger.LogError($"[LOGGING_VESSEL_ARGUMENTS_ERROR]: {selectedLoggedVessel}");
            throw new InvalidOperationException("Target Speed Over Ground, Target Course Over Ground, Tcpa, Distance to Asset have invalid values. Please try again or contact the software provider.");
        }

        // A missing active area is detected only here, after the form has already been copied into
        // the record.
        var projectArea = clientProjectService.ClientProjectUser?.ActiveArea;
        if (projectArea == null)
        {
            throw new InvalidOperationException("Active area is not found. Not able to calculate TCPA and CPA");
        }

        // Passes the target's entered speed and course, unlike the map-point entry, which passes
        // zeros, so CPA and TCPA reflect the entered motion.
        ActiveAreaDistanceBearing activeAreaDistanceBearing = Interactions.DistanceToActiveArea(projectArea.AreaGeometry, selectedLoggedVessel.Longitude, selectedLoggedVessel.Latitude, "N");
        selectedLoggedVessel.DistanceToAsset = activeAreaDistanceBearing.GetDistance(2);
        selectedLoggedVessel.BearingToAsset = activeAreaDistanceBearing.GetBearing(2);

        GuardAreaCPA guardAreaCPA = GuardAreaCPAFunctions.GetActiveAreaCPA(
            projectArea.AreaGeometry,
            selectedLoggedVessel.Longitude,
            selectedLoggedVessel.Latitude,
            selectedLoggedVessel.DistanceToAsset,
            selectedLoggedVessel.TargetSpeedOverGround,
            selectedLoggedVessel.TargetCourseOverGround);
        selectedLoggedVessel.TcpaToAsset = guardAreaCPA.Time;
        selectedLoggedVessel.CpaToAsset = guardAreaCPA.Distance;

        // Client and project are assigned only while both are still 0, so a saved record keeps its
        // original ids even when a different project is now selected.
        if (selectedLoggedVessel.ClientId == 0 && selectedLoggedVessel.ProjectId == 0)
        {
            selectedLoggedVessel.ClientId = clientId;
            selectedLoggedVessel.ProjectId = projectId;
        }
        
    }


    #endregion
}
