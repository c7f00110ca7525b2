/*
 * Drives the map page by keeping the own vessel's current trip and vessel status in step with the
 * local repositories, and by exposing toggles for the panels and the map source. A login event
 * restores the latest trip and its latest status, and a logout event clears the current trip.
 * ToggleTripState alternates between starting a trip, which saves a Trip and an initial Loading
 * status, and ending it after confirmation. The picked VesselStatusType is compared with
 * savedVesselStatusType, so saving is enabled only while the picked type differs from the last
 * persisted one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mapsui;
using Mapsui.UI.Maui;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulMapsui.Managers;

namespace WatchfulAppMaui.ViewModels
{
    public partial class MapViewModel : BaseViewModel
    {
        private readonly OwnVesselService ownVesselService;
        private readonly IClientProjectService clientProjectService;
        private readonly LocalTripRepository localTripRepository;
        private readonly LocalVesselStatusRepository localVesselStatusRepository;

        /// <summary>
        /// Baseline status type, taken from the last persisted or restored status;
        /// OnVesselStatusTypeChanged compares against it, and ResetVesselStatus and a cancelled
        /// save revert to it.
        /// </summary>
        private VesselStatusType savedVesselStatusType;

        private const string pageTitle = "Map";
        private const string tripStartDescr = "Start Trip";
        private const string tripEndDescr = "End Trip";

        /// <summary>
        /// While a trip runs, both currentTrip and currentVesselStatus are set; ToggleTripState
        /// treats the trip as active only when both are non-null.
        /// </summary>
        private Trip? currentTrip;
        private VesselStatus? currentVesselStatus;

        [ObservableProperty]
        private bool isLayerListVisible;

        [ObservableProperty]
        private bool isLoggingVisible;

        [ObservableProperty]
        private VesselStatusType vesselStatusType;

        [ObservableProperty]
        private bool ableToChangeVesselStatus;

        [ObservableProperty]
        private bool ableToSaveState;

        [ObservableProperty]
        private bool isUsingOnlineMap;

        [ObservableProperty]
        private MPoint screenPosition = new MPoint();

        [ObservableProperty]
        private bool isListViewVisible = true;

        [ObservableProperty]
        private string tripText = tripStartDescr;

        public MapViewModel(UserState userState, OwnVesselService ownVesselService, IClientProjectService clientProjectService,
            DataStreamReaderManager dataStreamReaderManager, LocalTripRepository localTripRepository,
            LocalVesselStatusRepository localVesselStatusRepository, AppEventHub appEventHub)
            : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
        {
            // No trip is active yet, so changing and saving the status start disabled.
            AbleToChangeVesselStatus = false;
            AbleToSaveState = false;

            this.ownVesselService = ownVesselService;
            this.clientProjectService = clientProjectService;
            this.localTripRepository = localTripRepository;
            this.localVesselStatusRepository = localVesselStatusRepository;
            // With no downloaded tiles in the tile folder, the map falls back to online tiles.
            IsUsingOnlineMap = TileFileManager.IsTileFolderEmpty();
            // Copying the default value makes the baseline equal the current selection, so saving
            // stays disabled until the user picks another type.
            savedVesselStatusType = VesselStatusType;

            // The handler receives the base event type, so it is cast back to read the user's
            // login state.
            appEventHub.Subscribe<LoggedInStatusChangedEvent>(e => HandleLoggedInStatusChangedEvent(((LoggedInStatusChangedEvent)e).UserState.IsLoggedIn));
        }

        private void HandleLoggedInStatusChangedEvent(bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                int? clientId = clientProjectService.ClientProjectUser?.ClientId;
                int? projectId = clientProjectService.ClientProjectUser?.ProjectId;
                OwnVessel? ownVessel = ownVesselService.OwnVessel;
                if (clientId != null && projectId != null && ownVessel != null)
                {
                    // If this client, project and vessel have no trip yet, nothing is restored and
                    // the UI keeps its current trip state.
                    localTripRepository.TryFindLatestTrip((int)clientId, (int)projectId, ownVessel.MMSI, out var lastTrip);
                    if (lastTrip != null)
                    {
                        localVesselStatusRepository.TryFindLatestVesselStatus((int)clientId, (int)projectId, ownVessel.MMSI, lastTrip.Guid, out var lastVesselStatus);
                        // A trip without any status gets a Loading status dated at the trip start,
                        // so currentVesselStatus is never null after a restore.
                        lastVesselStatus ??= localVesselStatusRepository.SaveAndReturnEntity(new VesselStatus(lastTrip, ownVessel.Latitude, ownVessel.Longitude, lastTrip.StartDate, VesselStatusType.Loading));
                        currentVesselStatus = lastVesselStatus;
                        // The baseline is set before VesselStatusType so the change hook sees
                        // equal values and leaves saving disabled.
                        savedVesselStatusType = lastVesselStatus.VesselStatusType;
                        VesselStatusType = lastVesselStatus.VesselStatusType;
                        currentTrip = lastTrip;
                        // Passing false shows "End Trip" and allows status changes for the
                        // restored trip.
                        ChangeUiTripState(false);
                    }
                }
            }
            else
            {
                currentTrip = null;
                ChangeUiTripState(true);
            }

            // Runs on every login change, including when no trip was restored.
            AbleToSaveState = false;
        }

        private void ChangeUiTripState(bool isTripStartEnabled)
        {
            if (isTripStartEnabled)
            {
                TripText = tripStartDescr;
            }
            else
            {
                TripText = tripEndDescr;
            }
            // The vessel status may only be changed while a trip is active.
            AbleToChangeVesselStatus = !isTripStartEnabled;
        }

        [RelayCommand]
        public void ToggleLoggingVisibility()
        {
            IsLoggingVisible = !IsLoggingVisible;
        }

        [RelayCommand]
        public void ToggleLayerListVisibility()
        {
            IsLayerListVisible = !IsLayerListVisible;
        }

        [RelayCommand]
        public void ToggleListViewVisibility()
        {
            IsListViewVisible = !IsListViewVisible;
        }

        [RelayCommand]
        public async void ToggleTripState()
        {
            int? clientId = clientProjectService.ClientProjectUser?.ClientId;
            int? projectId = clientProjectService.ClientProjectUser?.ProjectId;
            OwnVessel? ownVessel = ownVesselService.OwnVessel;
            if (clientId != null && projectId != null && ownVessel != null)
            {
                // In the start branch this stays false, which switches the button to "End Trip".
                bool isTripStartEnabled = false;

                if (currentTrip != null && currentVesselStatus != null)
                {
                    // Choosing Cancel leaves the trip and its status running.
                    bool result = await Application.Current!.MainPage!.DisplayAlert("", "Are you sure you want end your current Trip?",
                        "Yes", "Cancel");

                    if (result)
                    {
                        // Both entities are persisted before the references are dropped, so the
                        // next toggle starts a new trip.
                        localTripRepository.Save(currentTrip);
                        localVesselStatusRepository.Save(currentVesselStatus);
                        currentTrip = null;
                        currentVesselStatus = null;
                        isTripStartEnabled = true;
                        ChangeUiTripState(isTripStartEnabled);
                    }
                }
                else
                {
                    var trip = localTripRepository.SaveAndReturnEntity(new Trip((int)clientId, (int)projectId, ownVessel.MMSI, DateTime.UtcNow));
                    currentTrip = trip;

                    var vesselStatus = localVesselStatusRepository.SaveAndReturnEntity(new VesselStatus(trip, ownVessel.Latitude, ownVessel.Longitude,
                        trip.StartDate, VesselStatusType.Loading));
                    currentVesselStatus = vesselStatus;

                    VesselStatusType = vesselStatus.VesselStatusType;
                    // Setting VesselStatusType above can fire the change hook and enable saving;
                    // the baseline is synced here, and AbleToSaveState is cleared below.
                    savedVesselStatusType = VesselStatusType;
                    ChangeUiTripState(isTripStartEnabled);
                }

                AbleToSaveState = false;
            }
        }

        [RelayCommand]
        public async Task SaveVesselStatus()
        {
            var ownVessel = ownVesselService.OwnVessel;
            var vesselStatus = currentVesselStatus;
            var trip = currentTrip;
            if (ownVessel != null && vesselStatus != null && trip != null)
            {
                bool result = await Application.Current!.MainPage!.DisplayAlert("", "Are you sure you want change your current Vessel Status?",
                    "Yes", "Reset");

                if (result)
                {
                    // The current status is saved first, and its EndDate becomes the start of the
                    // next status; the cast requires that save to have set EndDate, or it throws
                    // InvalidOperationException.
                    var lastVesselStatus = localVesselStatusRepository.SaveAndReturnEntity(vesselStatus);
                    var newVesselStatus = localVesselStatusRepository.SaveAndReturnEntity(new VesselStatus(trip, ownVessel.Latitude, ownVessel.Longitude,
                        (DateTime)lastVesselStatus.EndDate!, VesselStatusType));
                    currentVesselStatus = newVesselStatus;

                    // The newly saved type becomes the baseline, so the save button turns off
                    // until the next change.
                    savedVesselStatusType = VesselStatusType;
                    AbleToSaveState = false;
                }
                else
                {
                    // The "Reset" button returns false; restoring the baseline fires the change
                    // hook, which disables saving.
                    VesselStatusType = savedVesselStatusType;
                }
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "Own Vessel not found", "Ok");
            }
        }

        [RelayCommand]
        public void ResetVesselStatus()
        {
            // The explicit clear below also covers the case where the type was already equal and
            // no change hook fires.
            VesselStatusType = savedVesselStatusType;
            AbleToSaveState = false;
        }

        [RelayCommand]
        public void ToggleIsUsingOnlineMapState(bool isUsingOnlineMap)
        {
            // The view passes the chosen map source as the command parameter.
            IsUsingOnlineMap = isUsingOnlineMap;
        }

        partial void OnVesselStatusTypeChanged(VesselStatusType value)
        {
            // For example, with a baseline of Loading, picking another type enables saving, and
            // picking Loading again disables it.
            if (value != savedVesselStatusType)
            {
                AbleToSaveState = true;
            }
            else
            {
                AbleToSaveState = false;
            }
        }
    }
}
