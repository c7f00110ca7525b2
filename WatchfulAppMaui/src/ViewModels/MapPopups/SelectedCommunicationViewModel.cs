/*
 * Drives the popup that logs, edits and deletes a Communication on the map. A TrySetSelected call
 * sets selectedCommunication: either a new record at the given coordinates, stamped with the own
 * vessel's MMSI, or an existing entity. That call also fills the validatable form properties. Save
 * checks login and client/project selection, validates the form, copies the form values back onto
 * the record and stores it in the local repository. It then closes the popup, refreshes the map
 * entity list and shows an alert. Delete and Edit act on the same selected record.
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
using WatchfulModels.Enums;

namespace WatchfulAppMaui.ViewModels.MapPopups;

public partial class SelectedCommunicationViewModel : MapPopupViewModel
{
    /// <summary>
    /// False for both new-record paths and true only when an existing entity is selected.
    /// </summary>
    [ObservableProperty]
    private bool isDeleteButtonVisible;

    private const string defaultHeaderTitle = "Logging new Communication";

    /// <summary>
    /// The record the form edits, which stays null until one of the TrySetSelected methods runs.
    /// </summary>
    private Communication? selectedCommunication;
    private readonly AppEventHub appEventHub;
    private readonly IClientProjectService clientProjectService;
    private readonly UserState userState;
    private readonly MapEntityListViewModel mapEntitiesListViewModel;
    private readonly OwnVesselService ownVesselService;
    private readonly ILogger<SelectedCommunicationViewModel> logger;
    private readonly LocalCommunicationsRepository localCommunicationsRepository;

    public ValidatableObject<string> Description { get; set; } = new ValidatableObject<string>();
    /// <summary>
    /// The communication type picker starts at Auto, and the call type picker starts at CallType's
    /// default value.
    /// </summary>
    public ValidatableEnumPickerItem<CommunicationType> SelectedCommunicationType { get; set; } = new(CommunicationType.Auto);
    public ValidatableEnumPickerItem<CallType> SelectedCallType { get; set; } = new(default(CallType));
    public ValidatableObject<DateOnly> SelectedDate { get; set; } = new ValidatableObject<DateOnly>();
    public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new ValidatableObject<TimeOnly>();

    public SelectedCommunicationViewModel(AppEventHub appEventHub, IClientProjectService clientProjectService, UserState userState, MapEntityListViewModel mapEntitiesListViewModel, OwnVesselService ownVesselService, ILogger<SelectedCommunicationViewModel> logger, LocalCommunicationsRepository localCommunicationsRepository) : base(appEventHub, defaultHeaderTitle)
    {
        this.appEventHub = appEventHub;
        this.clientProjectService = clientProjectService;
        this.userState = userState;
        this.logger = logger;
        this.localCommunicationsRepository = localCommunicationsRepository;
        this.mapEntitiesListViewModel = mapEntitiesListViewModel;
        this.ownVesselService = ownVesselService;

        AddValidationRules();
    }

    /// <summary>
    /// Both pickers are required, and the description must be present and between
    /// minDescriptionChars and maxDescriptionChars long (2 to 400).
    /// </summary>
    private void AddValidationRules()
    {
        SelectedCommunicationType.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<CommunicationType>("This field is required"));
        SelectedCallType.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<CallType>("This field is required"));
        Description.Validations.Add(new IsRequiredRule<string>());
        Description.Validations.Add(new IsMinimumLengthValidRule<string> { MinimumLength = minDescriptionChars });
        Description.Validations.Add(new IsMaximumLengthValidRule<string> { MaximumLength = maxDescriptionChars });
    }
    private bool IsFormValid()
    {
        // Each Validate result is stored before combining, so all three validators run and show
        // their errors. Joining the calls with && directly would skip the later ones after a
        // failure.
        bool isCommunicationTypeSelectedValid = SelectedCommunicationType.Validate();
        bool isCallTypeSelectedValid = SelectedCallType.Validate();
        bool isDescriptionValid = Description.Validate();
        return isCommunicationTypeSelectedValid
            && isCallTypeSelectedValid
            && isDescriptionValid;
    }

    [RelayCommand]
    public void Validate()
    {
        // Exposes the same check to the view, so errors display; the result is not used here.
        IsFormValid();
    }

    [RelayCommand]
    public async Task Save()
    {
        string message = string.Empty;
        // The login check comes before the client/project check, so a logged-out user sees only
        // the login message.
        if (!userState.IsLoggedIn)
        {
            message = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok");
            logger.LogError(message);
            return;
        }
        // If ClientProjectUser is null, both ids are null and the else branch asks the user to
        // pick a client and project.
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        if (clientId.HasValue && projectId.HasValue)
        {
            if (!IsFormValid())
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK");
                return;
            }
            try
            {
                // Form values are written onto selectedCommunication before saving. An exception
                // from copying or saving lands in the catch below.
                CopyBindableProperties((int)clientId, (int)projectId);
                await Save(selectedCommunication);
                return;
            }
            catch (Exception ex)
            {
                // ClosePopup is not reached on failure, so the popup stays open with the user's
                // input for another try.
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the item. Please try again.", "OK");
            }
        }
        else
        {
            message = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message);
            Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok");
        }
    }

    /// <summary>
    /// Order matters: persist, close the popup, then refresh the list so it includes the saved
    /// record, then confirm.
    /// </summary>
    private async Task Save(Communication? communication)
    {
        await localCommunicationsRepository.SaveAsync(communication);
        await ClosePopup();
        mapEntitiesListViewModel.RefreshCommand.Execute(null);
        Application.Current?.MainPage?.DisplayAlert("Success", "Communication saved.", "OK");
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (userState.User != null && selectedCommunication != null)
        {
            // The dialog returns true only for "Yes"; Cancel leaves the record untouched.
            if (await Application.Current.MainPage.DisplayAlert("", $"Are you sure you want to delete \"{selectedCommunication.MapListDescription}\"?", "Yes", "Cancel"))
            {
                try
                {
                    await localCommunicationsRepository.DeleteAsync(selectedCommunication);
                    await ClosePopup();

                    mapEntitiesListViewModel.RefreshCommand.Execute(null);

                    Application.Current?.MainPage?.DisplayAlert("Success", "Communication deleted.", "OK");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, ex.Message);
                    Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to remove the item. Please try again.", "OK");
                }
            }
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "You must be logged in to perform this action.", "OK");
        }
    }

    [RelayCommand]
    public async Task Edit()
    {
        // selectedCopy is the same object reference as selectedCommunication. The request asks the
        // hub to reopen the popup in EditCommunication mode with it.
        Communication? selectedCopy = selectedCommunication;

        await appEventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(WatchfulModels.Enums.MapPopupMode.EditCommunication, selectedCopy));
    }

    public override void TrySetSelected(double latitude, double longitude)
    {
        var ownVessel = ownVesselService.OwnVessel;
        // The own vessel must exist with nonzero latitude and longitude, so a position of exactly
        // 0 on either axis counts as not found. The record takes the tapped coordinates, not the
        // vessel's.
        if (ownVessel != null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            Communication communication = new()
            {
                LoggedByMmsi = ownVessel.MMSI,
                Latitude = latitude,
                Longitude = longitude,
                DateTime = DateTime.UtcNow,
                CommunicationType = CommunicationType.Auto,
                CallType = CallType.Good
            };
            // The form is reset by BindDefaultValues, not filled from the record's fields. Save
            // later overwrites the record's type, call type, description and time with whatever
            // the form holds.
            IsDeleteButtonVisible = false;
            HeaderTitle = defaultHeaderTitle;
            selectedCommunication = communication;
            BindDefaultValues();
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }
    /// <summary>
    /// Works like the coordinate overload but sets call type Securitee and its own header. The form
    /// is bound from the record, so the pickers show Auto and Securitee and the description is
    /// empty.
    /// </summary>
    public void TrySetSelectedSecuritee(double latitude, double longitude)
    {
        var ownVessel = ownVesselService.OwnVessel;
        if (ownVessel != null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            Communication communication = new()
            {
                LoggedByMmsi = ownVessel.MMSI,
                Latitude = latitude,
                Longitude = longitude,
                DateTime = DateTime.UtcNow,
                Description = "",
                CommunicationType = CommunicationType.Auto,
                CallType = CallType.Securitee
            };
            IsDeleteButtonVisible = false;
            HeaderTitle = "Logging Securitee";
            selectedCommunication = communication;
            BindEntityValues(communication);
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }
    public override void TrySetSelected(WatchfulModels.Interfaces.IMapEntity entity)
    {
        HeaderTitle = entity.MapListDescription;
        IsDeleteButtonVisible = true;
        // The entity must be a Communication; any other IMapEntity makes the cast throw
        // InvalidCastException.
        selectedCommunication = (Communication)entity;
        BindEntityValues((Communication)entity);
    }

    private void BindEntityValues(Communication communication)
    {
        this.SelectedCommunicationType.SetBindableValue(communication.CommunicationType);
        this.SelectedCallType.SetBindableValue(communication.CallType);
        this.Description.Value = communication.Description;
        // The stored time is shown in local time. For example, 12:00 UTC displays as 14:00 on a
        // device at UTC+2, and CopyBindableProperties reverses this on save.
        this.SelectedDate.Value = DateOnly.FromDateTime(communication.DateTime.ToLocalTime());
        this.SelectedTime.Value = TimeOnly.FromDateTime(communication.DateTime.ToLocalTime());
    }

    private void BindDefaultValues()
    {
        // Date and time come from one UtcNow reading, so they cannot straddle midnight between two
        // reads.
        var now = DateTime.UtcNow;

        SelectedCommunicationType.SetDefault();
        SelectedCallType.SetDefault();
        Description.Value = string.Empty;
        this.SelectedDate.Value = DateOnly.FromDateTime(now.ToLocalTime());
        this.SelectedTime.Value = TimeOnly.FromDateTime(now.ToLocalTime());
    }

    private void CopyBindableProperties(int clientId, int projectId)
    {
        selectedCommunication.CommunicationType = SelectedCommunicationType.Value;
        selectedCommunication.CallType = SelectedCallType.Value;
        selectedCommunication.Description = Description.Value;

        // The picked date and time are joined, marked Local and converted to UTC. For example, a
        // form time of 14:00 at UTC+2 is stored as 12:00 UTC.
        selectedCommunication.DateTime = DateTime.SpecifyKind(SelectedDate.Value.ToDateTime(SelectedTime.Value), DateTimeKind.Local).ToUniversalTime();

        // Client and project are set only when both are 0, as on a record built by TrySetSelected,
        // which sets neither. Existing records keep their original assignment.
        if (selectedCommunication.ClientId == 0 && selectedCommunication.ProjectId == 0)
        {
            selectedCommunication.ClientId = clientId;
            selectedCommunication.ProjectId = projectId;
        }
    }
}
