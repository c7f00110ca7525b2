/*
 * Drives a map popup for logging, viewing, editing and deleting a health, safety and environment
 * event. A popup is primed through one of two TrySetSelected overloads. A map coordinate creates a
 * fresh event stamped with the own vessel's MMSI, while an existing map entity is loaded with
 * delete enabled. Both paths copy the event into validatable form fields, showing date and time in
 * local time. Save validates the type and description, writes the fields back into the held event
 * in UTC, stores it in the local repository, closes the popup and refreshes the map entity list,
 * and Delete removes the held event the same way after confirmation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulAppMaui.ViewModels.MapPopups
{
    public partial class SelectedHealthSafetyEnvironmentEventViewModel : MapPopupViewModel
    {
        /// <summary>
        /// Header for new events; opening an existing entity replaces it with the entity's
        /// description, and the coordinate path restores it.
        /// </summary>
        const string defaultHeaderTitle = "Logging new H.S.E. Event";
        /// <summary>
        /// The event the popup works on, set only by the TrySetSelected overloads; Save, Delete and
        /// Edit all act on it, and Save changes this same instance in place before storing it.
        /// </summary>
        HealthSafetyEnvironmentEvent? selectedHseEvent;

        private readonly IClientProjectService clientProjectService;
        private readonly UserState userState;
        private readonly MapEntityListViewModel mapEntitiesListViewModel;
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<SelectedHealthSafetyEnvironmentEventViewModel> logger;
        private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;

        /// <summary>
        /// Hidden for new events, since nothing is stored yet to delete, and shown when an existing
        /// entity is opened.
        /// </summary>
        [ObservableProperty]
        private bool isDeleteButtonVisible;

        /// <summary>
        /// Starts at None, the same type the coordinate path gives new events.
        /// </summary>
        public ValidatableEnumPickerItem<HealthSafetyEnvironmentType> SelectedHealthSafetyEnvironmentType { get; set; } = new(HealthSafetyEnvironmentType.None);
        public ValidatableObject<string> Description { get; set; } = new();
        /// <summary>
        /// SelectedDate and SelectedTime carry no validation rules; Save combines them into one UTC
        /// timestamp.
        /// </summary>
        public ValidatableObject<DateOnly> SelectedDate { get; set; } = new();
        public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new();

        public SelectedHealthSafetyEnvironmentEventViewModel(AppEventHub appEventHub, 
            IClientProjectService clientProjectService,
            UserState userState,
            MapEntityListViewModel mapEntitiesListViewModel,
            OwnVesselService ownVesselService,
            ILogger<SelectedHealthSafetyEnvironmentEventViewModel> logger,
            LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository)
        : base(appEventHub, defaultHeaderTitle)
        {
            this.clientProjectService = clientProjectService;
            this.userState = userState;
            this.logger = logger;
            this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
            this.mapEntitiesListViewModel = mapEntitiesListViewModel;
            this.ownVesselService = ownVesselService;

            // Rules are added to lists, so calling this a second time would register every rule
            // twice.
            AddValidationRules();
        }

        private void AddValidationRules()
        {
            // Only the type and the description are validated.
            SelectedHealthSafetyEnvironmentType.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<HealthSafetyEnvironmentType>("This field is required"));
            Description.Validations.Add(new IsRequiredRule<string>());
            // Length bounds come from minDescriptionChars and maxDescriptionChars.
            Description.Validations.Add(new IsMinimumLengthValidRule<string>
            {
                MinimumLength = minDescriptionChars
            });
            Description.Validations.Add(new IsMaximumLengthValidRule<string>
            {
                MaximumLength = maxDescriptionChars
            });
        }
        /// <summary>
        /// Both Validate calls run before the results are combined, so each field shows its own
        /// errors; writing them inline with &amp;&amp; would short-circuit and skip the description
        /// whenever the type fails.
        /// </summary>
        private bool IsFormValid()
        {
            var isSelectedHealthSafetyEnvironmentValid = SelectedHealthSafetyEnvironmentType.Validate();
            var isDescriptionValid = Description.Validate();

            return isSelectedHealthSafetyEnvironmentValid && isDescriptionValid;
        }

        /// <summary>
        /// Lets the view trigger validation on demand; the result is discarded.
        /// </summary>
        [RelayCommand]
        public void Validate() => IsFormValid();

        [RelayCommand]
        public async Task Save()
        {
            // Checks run in order: logged in, client and project chosen, form valid. Each failure
            // shows its own alert and leaves the held event untouched.
            if (userState.IsLoggedIn)
            {
                // The null-conditional yields null ids when no client-project user is set, which
                // the HasValue check then handles.
                var clientId = this.clientProjectService.ClientProjectUser?.ClientId;
                var projectId = this.clientProjectService.ClientProjectUser?.ProjectId;
                if (clientId.HasValue && projectId.HasValue)
                {
                    if (IsFormValid())
                    {
                        try
                        {
                            // Copying happens inside the try, so an exception from copying or from
                            // storing both lead to the generic alert, and the held event keeps the
                            // copied values even when storing fails.
                            CopyBindableProperties(clientId.Value, projectId.Value);
                            await Save(selectedHseEvent);
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, ex.Message);
                            // The alert task is not awaited, so Save finishes without waiting for
                            // the user to dismiss it.
                            Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the item. Please try again.", "OK");
                        }
                    }
                    else
                    {
                        Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK");
                    }
                }
                else
                {
                    var errMsg = "Please go to the Projects Page and select a Client and a Project.";
                    logger.LogError(errMsg);
                    Application.Current?.MainPage?.DisplayAlert("Error", errMsg, "Ok");
                }
            }
            else
            {
                var errMsg = "Please login first.";
                Application.Current?.MainPage?.DisplayAlert("Error", errMsg, "Ok");
                logger.LogError(errMsg);
            }
        }

        /// <summary>
        /// Stores first, then closes the popup, then refreshes the list so it includes the saved
        /// event, then confirms. If SaveAsync throws, the popup stays open and the caller's catch
        /// reports the error.
        /// </summary>
        async Task Save(HealthSafetyEnvironmentEvent hseEvent)
        {
            await localHealthSafetyEnvironmentEventRepository.SaveAsync(hseEvent);
            await ClosePopup();
            // Refresh the map entities list
            mapEntitiesListViewModel.RefreshCommand.Execute(null);
            // Display success message
            Application.Current?.MainPage?.DisplayAlert("Success", "H.S.E. Event saved.", "OK");
        }

        [RelayCommand]
        public async Task Delete()
        {
            if (userState.User != null && selectedHseEvent != null)
            {
                // Uses null-forgiving access and awaits the answer, because the delete must wait
                // for the user's choice; the other alerts here are simply skipped when no page
                // exists.
                var isConfirmed = await Application.Current!.MainPage!.DisplayAlert("", $"Are you sure you want to delete \"{selectedHseEvent.MapListDescription}\"?", "Yes", "Cancel");
                if (isConfirmed)
                {
                    try
                    {
                        await localHealthSafetyEnvironmentEventRepository.DeleteAsync(selectedHseEvent);
                        await ClosePopup();
                        // Refresh the map entities list
                        mapEntitiesListViewModel.RefreshCommand.Execute(null);
                        // Display success message
                        Application.Current?.MainPage?.DisplayAlert("Success", "H.S.E. Event deleted.", "OK");
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, e.Message);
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
            // Posts a request onto the app event hub to reopen the popup in edit mode with the
            // held event; no state of this view model changes here.
            await eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(MapPopupMode.EditHealthSafetyEnvironmentEvent, selectedHseEvent));
        }

        public override void TrySetSelected(double latitude, double longitude)
        {            
            var ownVessel = ownVesselService.OwnVessel;
            // A zero latitude or longitude counts as no position, so a vessel reporting (0, 45) is
            // rejected as well.
            if (ownVessel != null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
            {
                var hseEvent = new HealthSafetyEnvironmentEvent();
                hseEvent.LoggedByMmsi = ownVessel.MMSI;
                hseEvent.Latitude = latitude;
                hseEvent.Longitude = longitude;
                // This timestamp is replaced on save by the date and time chosen in the form.
                hseEvent.DateTime = DateTime.UtcNow;
                hseEvent.HealthSafetyEnvironmentType = HealthSafetyEnvironmentType.None;

                IsDeleteButtonVisible = false;
                HeaderTitle = defaultHeaderTitle;
                selectedHseEvent = hseEvent;
                BindDefaultValues();
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
            }
        }

        public override void TrySetSelected(IMapEntity entity)
        {
            HeaderTitle = entity.MapListDescription;
            IsDeleteButtonVisible = true;
            // The cast throws InvalidCastException if the entity is not a
            // HealthSafetyEnvironmentEvent.
            selectedHseEvent = (HealthSafetyEnvironmentEvent)entity;
            BindEntityValues((HealthSafetyEnvironmentEvent)entity);
        }

        private void BindEntityValues(HealthSafetyEnvironmentEvent? hseEvent)
        {
            SelectedHealthSafetyEnvironmentType.SetBindableValue(hseEvent!.HealthSafetyEnvironmentType);
            Description.Value = hseEvent.Description;
            // The stored UTC value is shown in local time; CopyBindableProperties converts it
            // back.
            SelectedDate.Value = DateOnly.FromDateTime(hseEvent.DateTime.ToLocalTime());
            SelectedTime.Value = TimeOnly.FromDateTime(hseEvent.DateTime.ToLocalTime());
        }

        private void BindDefaultValues()
        {
            // One captured instant feeds both the date and the time, so they cannot disagree
            // across midnight.
            var now = DateTime.UtcNow;
            SelectedHealthSafetyEnvironmentType.SetDefault();
            Description.Value = string.Empty;
            SelectedDate.Value = DateOnly.FromDateTime(now.ToLocalTime());
            SelectedTime.Value = TimeOnly.FromDateTime(now.ToLocalTime());
        }

        private void CopyBindableProperties(int clientId, int projectId)
        {
            selectedHseEvent!.HealthSafetyEnvironmentType = SelectedHealthSafetyEnvironmentType.Value;
            selectedHseEvent.Description = Description.Value;
            // The local date and time are combined and converted to UTC; for example, 09:30 picked
            // in a UTC+2 zone is stored as 07:30 UTC.
            selectedHseEvent.DateTime = DateTime.SpecifyKind(SelectedDate.Value.ToDateTime(SelectedTime.Value), DateTimeKind.Local).ToUniversalTime();
            // Client and project are assigned only when both are still zero, so an existing event
            // keeps its ownership even if the user has since selected another project.
            if (selectedHseEvent.ClientId == 0 && selectedHseEvent.ProjectId == 0)
            {
                selectedHseEvent.ClientId = clientId;
                selectedHseEvent.ProjectId = projectId;
            }
        }
    }
}
