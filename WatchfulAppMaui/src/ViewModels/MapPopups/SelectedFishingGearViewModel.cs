/*
 * Popup view model for logging a new fishing gear position on the map, or for showing, editing and
 * deleting an existing one. One of the two TrySetSelected overloads loads an entity into the
 * selectedFishingGear field. That entity is either a new one built from the tapped coordinates and
 * the own vessel's position, or an existing map entity, and its values are bound into validatable
 * form fields. Save runs its checks, copies the fields back onto that same entity, stores it in
 * the local repository, closes the popup and refreshes the map entity list. Save, Delete and Edit
 * all expect a TrySetSelected call to have run first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Utilities;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulAppMaui.ViewModels.MapPopups;

public partial class SelectedFishingGearViewModel : MapPopupViewModel
{
    /// <summary>
    /// Save compares the target-to-vessel distance against this limit. It only asks for
    /// confirmation when the distance is strictly greater, so exactly 20 km saves without a prompt.
    /// </summary>
    private const double maximumKmsOfTarget = 20.0;
    private const string defaultHeaderTitle = "Logging new Fishing Gear";

    /// <summary>
    /// The base class receives the default header, and the validation rules are attached once per
    /// instance, here.
    /// </summary>
    public SelectedFishingGearViewModel(
        AppEventHub appEventHub,
        UserState userState,
        LocalFishingGearRepository localFishingGearRepository,
        IClientProjectService clientProjectService,
        ILogger<SelectedFishingGearViewModel> logger,
        OwnVesselService ownVesselService,
        MapEntityListViewModel mapEntitiesListViewModel) : base(appEventHub, headerTitle: defaultHeaderTitle)
    {
        this.userState = userState;
        this.localFishingGearRepository = localFishingGearRepository;
        this.clientProjectService = clientProjectService;
        this.logger = logger;
        this.ownVesselService = ownVesselService;
        this.mapEntitiesListViewModel = mapEntitiesListViewModel;

        AddValidationRules();
    }

    /// <summary>
    /// Rules are added to the field objects' own lists, so they apply every time IsFormValid runs.
    /// The vessel name must have 3 to 30 characters, and the description is bounded by
    /// minDescriptionChars and maxDescriptionChars.
    /// </summary>
    private void AddValidationRules()
    {
        this.SelectedFishingGearType.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<FishingGearType>("This field is required"));
        this.VesselName.Validations.Add(new IsRequiredRule<string>());
        this.VesselName.Validations.Add(new IsMinimumLengthValidRule<string>() { MinimumLength = 3 });
        this.VesselName.Validations.Add(new IsMaximumLengthValidRule<string>() { MaximumLength = 30 });
        this.Description.Validations.Add(new IsRequiredRule<string>());
        this.Description.Validations.Add(new IsMinimumLengthValidRule<string>() { MinimumLength = minDescriptionChars });
        this.Description.Validations.Add(new IsMaximumLengthValidRule<string>() { MaximumLength = maxDescriptionChars });
    }

    /// <summary>
    /// Each Validate call is stored in its own variable before the results are combined. That way
    /// every field is validated and gets its error state, instead of stopping at the first failure
    /// as a chained &amp;&amp; would.
    /// </summary>
    private bool IsFormValid()
    {
        var selectedFishingGearTypeIsValid = this.SelectedFishingGearType.Validate();
        var isVesselIdValid = this.VesselName.Validate();
        var isDescriptionValid = this.Description.Validate();
        var isSelectedDateValid = this.SelectedDate.Validate();
        var isSelectedTimeValid = this.SelectedTime.Validate();

        return selectedFishingGearTypeIsValid && isVesselIdValid && isDescriptionValid && isSelectedDateValid &&
            isSelectedTimeValid;
    }

    /// <summary>
    /// Runs validation only so the form shows its field errors. The result is discarded.
    /// </summary>
    [RelayCommand]
    public void Validate()
    {
        this.IsFormValid();
    }

    [RelayCommand]
    public async Task Save()
    {
        // The checks run in a fixed order: login, then client and project selection, then form
        // validation. Only the first failing check is reported, and each failure returns before
        // anything on the entity is changed.
        string errorInShowString = "";

        if (!this.userState.IsLoggedIn)
        {
            errorInShowString = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", errorInShowString, "Ok");
            this.logger.LogError(errorInShowString);
            return;
        }

        // Both ids come from the currently selected client project user. They are null when no
        // such user is set.
        var clientId = this.clientProjectService.ClientProjectUser?.ClientId;
        var projectId = this.clientProjectService.ClientProjectUser?.ProjectId;

        if (clientId == null || projectId == null)
        {
            errorInShowString = "Please go to the Projects Page and select a Client and a Project.";
            this.logger.LogError(errorInShowString);
            Application.Current?.MainPage?.DisplayAlert("Error", errorInShowString, "Ok");
            return;
        }

        if (!this.IsFormValid())
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK");
            return;
        }

        try
        {
            // The form values are written onto the selected entity here, before the distance
            // check. If the user then cancels, the in-memory entity already holds the edited
            // values but nothing is stored.
            this.CopyBindableProperties(clientId.Value, projectId.Value);

            // Asking for confirmation if distance between target and own vessel is over a limit:
            var kmsBetweenTargetAndOwnVessel = Geographic.Distance(selectedFishingGear!.VesselLatitude,
                selectedFishingGear!.VesselLongitude, selectedFishingGear!.Latitude, selectedFishingGear!.Longitude,
                "K");

            // Asking for confirm of save eventhough the distance between target and own vessel is over maximum: 
            if (kmsBetweenTargetAndOwnVessel > maximumKmsOfTarget)
            {
                // This is the only alert in Save whose answer is awaited, because the result
                // decides whether to save. Example: a vessel at 25 km from the target exceeds 20,
                // so the user must press Yes before SaveFishingGear runs.
                var confirm = await Application.Current!.MainPage!.DisplayAlert("",
                    $"Distance between Own Vessel and Target is more than {maximumKmsOfTarget}KM ({kmsBetweenTargetAndOwnVessel}KM).\n" +
                    $"Are you sure you want to save?", "Yes", "Cancel");

                if (confirm)
                {
                    await SaveFishingGear(selectedFishingGear!);
                }
            }
            else
            {
                await SaveFishingGear(selectedFishingGear!);
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, ex.Message);
            Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the item. Please try again.", "OK");
        }
    }

    /// <summary>
    /// Stores the selectedFishingGear field rather than its argument. The popup is closed before
    /// the success alert, and the map list refresh is triggered last so it picks up the stored
    /// change.
    /// </summary>
    private async Task SaveFishingGear(FishingGear fishingGear)
    {
        await this.localFishingGearRepository.SaveAsync(this.selectedFishingGear!);
        await this.ClosePopup();
        Application.Current?.MainPage?.DisplayAlert("Success", "Fishing Gear saved.", "OK");
        this.mapEntitiesListViewModel.RefreshCommand.Execute(null);
    }

    [RelayCommand]
    public async Task Delete()
    {
        // The login message is also shown when no entity is selected, because both conditions
        // share this else branch.
        if (this.userState.User != null && this.selectedFishingGear != null)
        {
            if (await Application.Current!.MainPage!.DisplayAlert("", $"Are you sure you want to delete \"{this.selectedFishingGear.MapListDescription}\"?", "Yes", "Cancel"))
            {
                try
                {
                    await this.localFishingGearRepository.DeleteAsync(this.selectedFishingGear!);
                    await this.ClosePopup();
                    Application.Current?.MainPage?.DisplayAlert("Success", "Fishing Gear deleted.", "OK");
                    this.mapEntitiesListViewModel.RefreshCommand.Execute(null);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, ex.Message);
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
        // This raises an event instead of changing this popup directly. The request carries the
        // EditFishingGear mode and the current entity for whichever listener opens the edit popup.
        FishingGear fishingGear = this.selectedFishingGear!;

        await this.eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(WatchfulModels.Enums.MapPopupMode.EditFishingGear, fishingGear));
    }

    [RelayCommand]
    public void SetOwnPosition()
    {
        // Overwrites the own-position text fields with the vessel's current coordinates. They
        // reach the entity only at the next Save, through CopyBindableProperties.
        if (this.ownVesselService.OwnVessel != null)
        {
            OwnVessel ownVessel = this.ownVesselService.OwnVessel;
            this.OwnLatitude.Value = ownVessel.Latitude.ToString();
            this.OwnLongitude.Value = ownVessel.Longitude.ToString();
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }

    public override void TrySetSelected(double latitude, double longitude)
    {
        var ownVessel = this.ownVesselService.OwnVessel;

        // A latitude or longitude of exactly 0 counts as having no position fix. In that case no
        // entity is created and an error is shown instead.
        if (ownVessel != null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            // The new entity takes the tapped point as the target and the own vessel's position
            // and MMSI as the logging vessel. Its ClientId and ProjectId stay unset until Save
            // fills them.
            FishingGear fishingGear = new FishingGear()
            {
                Latitude = latitude,
                Longitude = longitude,
                DateTime = DateTime.Now,
                GearType = FishingGearType.Buoy,
                VesselLatitude = ownVessel.Latitude,
                VesselLongitude = ownVessel.Longitude,
                LoggedByMmsi = ownVessel.MMSI,
            };

            // A new entity cannot be deleted yet, so the delete button is hidden.
            this.IsDeleteButtonVisible = false;
            this.HeaderTitle = defaultHeaderTitle;

            this.selectedFishingGear = fishingGear;

            this.BindDefaultValues(fishingGear);
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException if the entity is not a FishingGear. Delete is shown
    /// because the entity already exists.
    /// </summary>
    public override void TrySetSelected(IMapEntity entity)
    {
        this.IsDeleteButtonVisible = true;
        this.HeaderTitle = defaultHeaderTitle;

        this.selectedFishingGear = (FishingGear)entity;

        this.BindEntityValues((FishingGear)entity);
    }

    private void BindEntityValues(FishingGear fishingGear)
    {
        this.SelectedFishingGearType.SetBindableValue(fishingGear.GearType);
        this.VesselName.Value = fishingGear.VesselName;
        this.Description.Value = fishingGear.Description;
        // The stored time is treated as UTC, matching what CopyBindableProperties writes, and is
        // converted to local time for display. Example: 12:30 UTC at an offset of +2 shows as
        // 14:30.
        this.SelectedDate.Value = DateOnly.FromDateTime(fishingGear.DateTime.ToLocalTime());
        this.SelectedTime.Value = TimeOnly.FromDateTime(fishingGear.DateTime.ToLocalTime());
        this.TargetLatitude.Value = fishingGear.Latitude.ToString();
        this.TargetLongitude.Value = fishingGear.Longitude.ToString();
        this.OwnLatitude.Value = fishingGear.VesselLatitude.ToString();
        this.OwnLongitude.Value = fishingGear.VesselLongitude.ToString();
    }

    /// <summary>
    /// Date and time come from the current clock rather than from the entity. The gear type picker
    /// is reset to its default instead of reading the entity's GearType.
    /// </summary>
    private void BindDefaultValues(FishingGear fishingGear)
    {
        DateTime utcNow = DateTime.UtcNow;

        this.SelectedFishingGearType.SetDefault();
        this.SelectedDate.Value = DateOnly.FromDateTime(utcNow.ToLocalTime());
        this.SelectedTime.Value = TimeOnly.FromDateTime(utcNow.ToLocalTime());
        this.VesselName.Value = fishingGear.VesselName;
        this.Description.Value = fishingGear.Description;
        this.TargetLatitude.Value = fishingGear.Latitude.ToString();
        this.TargetLongitude.Value = fishingGear.Longitude.ToString();
        this.OwnLatitude.Value = fishingGear.VesselLatitude.ToString();
        this.OwnLongitude.Value = fishingGear.VesselLongitude.ToString();
    }

    /// <summary>
    /// This reverses the binding. Both the text-to-number and local-to-UTC conversions happen here.
    /// </summary>
    private void CopyBindableProperties(int clientId, int projectId)
    {
        this.selectedFishingGear!.GearType = this.SelectedFishingGearType.Value;
        this.selectedFishingGear!.VesselName = this.VesselName.Value!;
        this.selectedFishingGear!.Description = this.Description.Value!;
        // The picked local date and time are combined and marked Local, then converted to UTC for
        // storage. Example: 14:30 local at an offset of +2 is stored as 12:30 UTC.
        this.selectedFishingGear!.DateTime = DateTime.SpecifyKind(
            this.SelectedDate.Value.ToDateTime(this.SelectedTime.Value), DateTimeKind.Local).ToUniversalTime();
        // double.Parse uses the current culture, the same one ToString used when these fields were
        // filled. Unparsable text throws and is handled by Save.
        this.selectedFishingGear!.Latitude = double.Parse(this.TargetLatitude.Value!);
        this.selectedFishingGear!.Longitude = double.Parse(this.TargetLongitude.Value!);
        this.selectedFishingGear!.VesselLatitude = double.Parse(this.OwnLatitude.Value!);
        this.selectedFishingGear!.VesselLongitude = double.Parse(this.OwnLongitude.Value!);

        // The ids are assigned only while both are still 0, which is the case for a newly created
        // entity. An existing entity keeps the client and project it was saved with.
        if (this.selectedFishingGear.ClientId == 0 && this.selectedFishingGear.ProjectId == 0)
        {
            this.selectedFishingGear.ClientId = clientId;
            this.selectedFishingGear.ProjectId = projectId;
        }
    }

    /// <summary>
    /// The entity that the form edits. It is null until a TrySetSelected overload runs, and Save,
    /// Delete and Edit read it from here.
    /// </summary>
    private WatchfulModels.FishingGear? selectedFishingGear;

    /// <summary>
    /// The MVVM toolkit generates the bindable IsDeleteButtonVisible property from this field.
    /// </summary>
    [ObservableProperty]
    private bool isDeleteButtonVisible;

    private readonly UserState userState;
    private readonly LocalFishingGearRepository localFishingGearRepository;
    private readonly IClientProjectService clientProjectService;
    private readonly ILogger<SelectedFishingGearViewModel> logger;
    private readonly OwnVesselService ownVesselService;
    private readonly MapEntityListViewModel mapEntitiesListViewModel;

    /// <summary>
    /// Coordinates are held as strings because the form edits them as text. They are converted to
    /// doubles only when saving.
    /// </summary>
    public ValidatableEnumPickerItem<FishingGearType> SelectedFishingGearType { get; set; } = new ValidatableEnumPickerItem<FishingGearType>(FishingGearType.Buoy);
    public ValidatableObject<string> VesselName { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<string> Description { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<DateOnly> SelectedDate { get; set; } = new ValidatableObject<DateOnly>();
    public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new ValidatableObject<TimeOnly>();
    public ValidatableObject<string> TargetLatitude { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<string> TargetLongitude { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<string> OwnLatitude { get; set; } = new ValidatableObject<string>();
    public ValidatableObject<string> OwnLongitude { get; set; } = new ValidatableObject<string>();
}
