/*
 * Drives a map popup for logging a new weather observation or editing a stored one. One of the
 * TrySetSelected overloads sets it up. The coordinate overload builds a fresh WeatherEvent at the
 * given position, stamped with the own vessel's MMSI, and resets the pickers. The entity overload
 * adopts an existing event and loads its values into the pickers. Save validates the pickers and
 * date/time fields, copies them back into the held event with client and project ids, stores it
 * through the local repository, closes the popup and refreshes the map entity list. Save, Edit and
 * HeaderTitleId dereference the held event without a null check, so a TrySetSelected call must
 * come first.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulCore.EventHubs;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulAppMaui.ViewModels.MapPopups;

public partial class SelectedWeatherEventViewModel : MapPopupViewModel
{
    /// <summary>
    /// Header for a new event; the coordinate overload sets it back because an earlier entity
    /// selection replaces the title with that entity's description.
    /// </summary>
    private const string defaultHeaderTitle = "Logging new Weather Event";
    
    public ValidatableEnumPickerItem<WindStrength> SelectedWindStrength { get; set; } = new (WindStrength.None);
    /// <summary>
    /// Backs a generated observable property that is false for a new event and true once an
    /// existing entity is selected.
    /// </summary>
    [ObservableProperty] private bool isDeleteButtonVisible;

    public ValidatableEnumPickerItem<CardinalDirection> SelectedWindDirection { get; set; } = new (CardinalDirection.N);

    public ValidatableEnumPickerItem<SeaState> SelectedSeaState { get; set; } = new (SeaState.None);

    public ValidatableEnumPickerItem<SeaSwell> SelectedSeaSwell { get; set; } = new (SeaSwell.None);

    public ValidatableEnumPickerItem<SeaVisibility> SelectedSeaVisibility { get; set; } = new (SeaVisibility.None);

    /// <summary>
    /// Date and time are edited separately in local time and merged into one UTC value on save.
    /// </summary>
    public ValidatableObject<DateOnly> SelectedDate { get; set; } = new ();
    public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new ();
    
    private readonly IClientProjectService clientProjectService;
    private readonly UserState userState;
    private readonly MapEntityListViewModel mapEntitiesListViewModel;
    private readonly OwnVesselService ownVesselService;
    private readonly ILogger<SelectedWeatherEventViewModel> logger;
    private readonly LocalWeatherEventsRepository localWeatherEventsRepository;

    /// <summary>
    /// The event being created or edited; it stays null until a TrySetSelected overload runs, and
    /// Save changes this same instance in place.
    /// </summary>
    private WeatherEvent? selectedWeatherEvent;

    public SelectedWeatherEventViewModel(
        AppEventHub appEventHub,
        IClientProjectService clientProjectService,
        UserState userState,
        MapEntityListViewModel mapEntitiesListViewModel,
        OwnVesselService ownVesselService,
        ILogger<SelectedWeatherEventViewModel> logger,
        LocalWeatherEventsRepository localWeatherEventsRepository) : base(appEventHub, defaultHeaderTitle)
    {
        this.clientProjectService = clientProjectService;
        this.userState = userState;
        this.logger = logger;
        this.localWeatherEventsRepository = localWeatherEventsRepository;
        this.mapEntitiesListViewModel = mapEntitiesListViewModel;
        this.ownVesselService = ownVesselService;
        // Rules are attached once per instance, so each later Validate call on a picker checks the
        // required rule.
        AddValidationRules();
    }

    /// <summary>
    /// Throws if read before any event has been selected.
    /// </summary>
    public string HeaderTitleId => selectedWeatherEvent!.Id.ToString();

    private void AddValidationRules()
    {
        SelectedWindStrength.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<WindStrength>("This field is required"));
        SelectedWindDirection.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<CardinalDirection>("This field is required"));
        SelectedSeaState.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<SeaState>("This field is required"));
        SelectedSeaSwell.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<SeaSwell>("This field is required"));
        SelectedSeaVisibility.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<SeaVisibility>("This field is required"));
    }
    
    [RelayCommand]
    public void Validate()
    {
        // The result is discarded; the call exists so each picker runs its rule and shows its
        // error.
        IsFormValid();
    }

    private bool IsFormValid()
    {
        // All five are validated before combining; chaining them directly with && would stop at
        // the first failure and leave later pickers without error feedback.
        var isWindStrengthItemValid = SelectedWindStrength.Validate();
        var isWindDirectionItemValid = SelectedWindDirection.Validate();
        var isSeaStateItemValid = SelectedSeaState.Validate();
        var isSeaSwellItemValid = SelectedSeaSwell.Validate();
        var isSeaVisibilityItemValid = SelectedSeaVisibility.Validate();

        return isWindStrengthItemValid
               && isWindDirectionItemValid
               && isSeaStateItemValid
               && isSeaSwellItemValid
               && isSeaVisibilityItemValid;
    }

    public void ChangeTitle(string headerTitle)
    {
        HeaderTitle = headerTitle;
    }
    
    [RelayCommand]
    public async Task Save()
    {
        var message = "";
        
        // Login is checked before anything else, so a logged-out user never reaches form
        // validation.
        if (!userState.IsLoggedIn)
        {
            message = "Please login first.";
            await Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok")!;
            logger.LogError(message);
            return;
        }
        
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;

        // Both ids must come from the current client-project user; if either is missing, the form
        // is validated again only to pick which message to show.
        if (clientId is not null && projectId is not null && IsFormValid())
        {
            try
            {
                // A failure while copying or saving is logged and shown as a generic error, and
                // the popup stays open.
                CopyBindablePropertiesValues(clientId.Value, projectId.Value);
                await Save(selectedWeatherEvent!);
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
                await Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the item. Please try again.", "OK")!;
            }
        }
        else
        {
            // Missing ids with a valid form point the user to project selection; an invalid form
            // takes precedence with the review message.
            if (IsFormValid())
            {
                message = "Please go to the Projects Page and select a Client and a Project.";
                
                logger.LogError(message);
                await Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok")!;
            }
            else
            {
                await Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK")!;
            }
        }
    }

    private async Task Save(WeatherEvent weatherEvent)
    {
        // Order is persist, close, refresh the list, then a success alert that is not awaited.
        await localWeatherEventsRepository.SaveAsync(weatherEvent);
        await ClosePopup();
        mapEntitiesListViewModel.RefreshCommand.Execute(null);
        Application.Current?.MainPage?.DisplayAlert("Success", "Weather Event saved.", "OK");
    }

    [RelayCommand]
    public async Task Delete()
    {
        // Delete checks for a user object rather than IsLoggedIn; a missing selection also lands
        // on the login message.
        if (userState.User is not null && selectedWeatherEvent is not null)
        {
            // Only the "Yes" answer proceeds; "Cancel" does nothing.
            if (await Application.Current?.MainPage?.DisplayAlert("", $"Are you sure you want to delete \"{selectedWeatherEvent.MapListDescription}\"?", "Yes", "Cancel")!)
            {
                try
                {
                    await localWeatherEventsRepository.DeleteAsync(selectedWeatherEvent);
                    await ClosePopup();
                    mapEntitiesListViewModel.RefreshCommand.Execute(null);
                    // Not awaited, so the method completes while the alert is still open.
                    Application.Current?.MainPage?.DisplayAlert("Success", "Weather Event deleted.", "OK");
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
        var mapEntityToEdit = selectedWeatherEvent;
        // Editing reopens the popup in edit mode with the same entity, through the event
        // hub channel.
        await eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(MapPopupMode.EditWeatherEvent, mapEntityToEdit!));
    }

    public override void TrySetSelected(double latitude, double longitude)
    {
        var ownVessel = ownVesselService.OwnVessel;
        
        // A vessel at exactly latitude 0 or longitude 0 is treated the same as a missing vessel.
        if (ownVessel is not null && ownVessel is { Latitude: not 0, Longitude: not 0 })
        {
            // ClientId and ProjectId are not set here, which CopyBindablePropertiesValues relies
            // on to stamp the current ids at save time.
            selectedWeatherEvent = new()
            {
                LoggedByMmsi = ownVessel.MMSI,
                Latitude = latitude,
                Longitude = longitude,

                DateTime = DateTime.UtcNow,
                WindStrength = WindStrength.None,
                WindDirection = CardinalDirection.N,
                SeaSwell = SeaSwell.None,
                SeaState = SeaState.None,
                SeaVisibility = SeaVisibility.None,
            };
            
            IsDeleteButtonVisible = false;
            ChangeTitle(defaultHeaderTitle);
            // Resets the pickers and fills the date/time fields with the current local moment,
            // independent of the DateTime set just above.
            BindDefaultValues();
        }
        else
        {
            Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }
    
    public override void TrySetSelected(IMapEntity entity)
    {
        ChangeTitle(entity.MapListDescription);
        IsDeleteButtonVisible = true;
        // The cast throws if the entity is not a WeatherEvent.
        selectedWeatherEvent = (WeatherEvent)entity;
        BindEntityValues((WeatherEvent)entity);
    }

    private void BindEntityValues(WeatherEvent weatherEvent)
    {
        SelectedWindStrength.SetBindableValue(weatherEvent.WindStrength);
        SelectedWindDirection.SetBindableValue(weatherEvent.WindDirection);
        SelectedSeaState.SetBindableValue(weatherEvent.SeaState);
        SelectedSeaSwell.SetBindableValue(weatherEvent.SeaSwell);
        SelectedSeaVisibility.SetBindableValue(weatherEvent.SeaVisibility);

        // The stored value is shown in local time; for example, 10:00 UTC on a UTC+2 device shows
        // as 12:00.
        SelectedDate.Value = DateOnly.FromDateTime(weatherEvent.DateTime.ToLocalTime());
        SelectedTime.Value = TimeOnly.FromDateTime(weatherEvent.DateTime.ToLocalTime());
    }

    private void BindDefaultValues()
    {
        // A single timestamp is read so date and time agree; two reads around midnight could mix
        // the date of one day with the time of the next.
        var now = DateTime.UtcNow;
        
        SelectedWindStrength.SetDefault();
        SelectedWindDirection.SetDefault();
        SelectedSeaState.SetDefault();
        SelectedSeaSwell.SetDefault();
        SelectedSeaVisibility.SetDefault();
        SelectedDate.Value = DateOnly.FromDateTime(now.ToLocalTime());
        SelectedTime.Value = TimeOnly.FromDateTime(now.ToLocalTime());
    }

    private void CopyBindablePropertiesValues(int clientId, int projectId)
    {
        selectedWeatherEvent!.WindStrength = SelectedWindStrength.Value;
        selectedWeatherEvent!.WindDirection = SelectedWindDirection.Value;
        selectedWeatherEvent!.SeaState = SelectedSeaState.Value;
        selectedWeatherEvent!.SeaSwell = SelectedSeaSwell.Value;
        selectedWeatherEvent!.SeaVisibility = SelectedSeaVisibility.Value;
        // Reverses BindEntityValues: a picked 12:00 on a UTC+2 device is marked Local and stored
        // as 10:00 UTC.
        selectedWeatherEvent!.DateTime = DateTime.SpecifyKind(SelectedDate.Value.ToDateTime(SelectedTime.Value), DateTimeKind.Local).ToUniversalTime();
        
        // Ids are assigned only while both are zero, so an existing event keeps its original
        // client and project even if the current selection differs.
        if (selectedWeatherEvent!.ClientId == 0 && selectedWeatherEvent!.ProjectId == 0)
        {
            selectedWeatherEvent!.ClientId = clientId;
            selectedWeatherEvent!.ProjectId = projectId;
        }
    }
}
