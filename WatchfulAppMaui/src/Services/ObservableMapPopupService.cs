/*
 * Opens and closes the single map popup in response to events from the app event hub, and exposes
 * the result as two observable properties that views can bind to: IsPopupOpen and MapPopup. One
 * instance of each view popup, edit popup and selected-item view model comes in through the
 * constructor and is reused on every open. An open request first seeds the matching view model,
 * either with an existing map entity or with a latitude/longitude pair, and then assigns the
 * chosen popup to MapPopup. Both open paths run on the main thread, and on any exception they log
 * it, show an alert and fall back to ClosePopup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics.Platform;
using WatchfulAppMaui.CustomContentView;
using WatchfulAppMaui.CustomContentView.MapPopups.Communication;
using WatchfulAppMaui.CustomContentView.MapPopups.FishingGear;
using WatchfulAppMaui.CustomContentView.MapPopups.HealthSafetyEnvironmentEvent;
using WatchfulAppMaui.CustomContentView.MapPopups.LoggedVessel;
using WatchfulAppMaui.CustomContentView.MapPopups.Vessels;
using WatchfulAppMaui.CustomContentView.MapPopups.Wildlife;
using WatchfulAppMaui.CustomContentView.MapPopups.WeatherEvent;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.Services;

public partial class ObservableMapPopupService : ObservableObject
{
    /// <summary>
    /// The toolkit generates an IsPopupOpen property that raises change notifications. Both open
    /// paths set it to true before choosing a popup, and ClosePopup resets it.
    /// </summary>
    [ObservableProperty]
    bool isPopupOpen = false;
    /// <summary>
    /// The generated MapPopup property holds the popup view currently shown, or null once the popup
    /// is closed. It is only ever assigned one of the popup instances stored in this class.
    /// </summary>
    [ObservableProperty]
    MapPopup mapPopup;

    private readonly Microsoft.Extensions.Logging.ILogger<ObservableMapPopupService> logger;
    private readonly IServiceProvider serviceProvider;
    //vessle
    private readonly VesselViewPopup vesselViewPopup;
    /// <summary>
    /// Each selected-item view model below is shared by the view popup and the edit popup of its
    /// kind. Seeding it once is therefore enough, whichever of the two popups is then shown.
    /// </summary>
    private readonly SelectedVesselViewModel selectedVesselViewModel;
    //logge vessel
    private readonly LoggedVesselViewPopup loggedVesselViewPopup;
    private readonly LoggedVesselEditPopup loggedVesselEditPopup;
    /// <summary>
    /// This view model is seeded from three sources: LoggedVessel entities, Vessel entities in any
    /// mode other than ViewVessel, and coordinate requests in EditLoggedVessel mode.
    /// </summary>
    private readonly SelectedLoggedVesselViewModel selectedLoggedVesselViewModel;
    //fishing gear
    private readonly FishingGearViewPopup fishingGearViewPopup;
    private readonly FishingGearEditPopup fishingGearEditPopup;
    private readonly SelectedFishingGearViewModel selectedFishingGearViewModel;
    //communication
    private readonly CommunicationViewPopup communicationViewPopup;
    private readonly CommunicationEditPopup communicationEditPopup;
    /// <summary>
    /// This view model has two coordinate seeds, TrySetSelected and TrySetSelectedSecuritee. Both
    /// lead to the same communication edit popup.
    /// </summary>
    private readonly SelectedCommunicationViewModel selectedCommunicationViewModel;
    //wildlife
    private readonly WildlifeViewPopup wildlifeViewPopup;
    private readonly WildlifeEditPopup wildlifeEditPopup;
    private readonly SelectedWildlifeViewModel selectedWildlifeViewModel;
    //weather event
    private readonly WeatherEventViewPopup weatherEventViewPopup;
    private readonly WeatherEventEditPopup weatherEventEditPopup;
    private readonly SelectedWeatherEventViewModel selectedWeatherEventViewModel;
    //hea safety envi event
    private readonly HealthSafetyEnvironmentEventViewPopup healthSafetyEnvironmentEventViewPopup;
    private readonly HealthSafetyEnvironmentEventEditPopup healthSafetyEnvironmentEventEditPopup;
    private readonly SelectedHealthSafetyEnvironmentEventViewModel selectedHealthSafetyEnvironmentEventViewModel;
    /// <summary>
    /// All popups and view models are supplied by the caller and kept for the service's lifetime,
    /// so state left in a view model carries over to the next open of that kind. The event
    /// subscriptions are made last, after every field is assigned, so a handler never sees an unset
    /// field.
    /// </summary>
    public ObservableMapPopupService(
        Microsoft.Extensions.Logging.ILogger<ObservableMapPopupService> logger,
        IServiceProvider serviceProvider,
        VesselViewPopup vesselViewPopup,
        SelectedVesselViewModel selectedVesselViewModel,
        LoggedVesselViewPopup loggedVesselViewPopup,
        LoggedVesselEditPopup loggedVesselEditPopup,
        SelectedLoggedVesselViewModel selectedLoggedVesselViewModel,
        FishingGearViewPopup fishingGearViewPopup,
        FishingGearEditPopup fishingGearEditPopup,
        SelectedFishingGearViewModel selectedFishingGearViewModel,
        CommunicationViewPopup communicationViewPopup,
        CommunicationEditPopup communicationEditPopup,
        SelectedCommunicationViewModel selectedCommunicationViewModel,
        WildlifeViewPopup wildlifeViewPopup,
        WildlifeEditPopup wildlifeEditPopup,
        SelectedWildlifeViewModel selectedWildlifeViewModel,
        WeatherEventViewPopup weatherEventViewPopup,
        WeatherEventEditPopup weatherEventEditPopup,
        SelectedWeatherEventViewModel selectedWeatherEventViewModel,
        HealthSafetyEnvironmentEventViewPopup healthSafetyEnvironmentEventViewPopup,
        HealthSafetyEnvironmentEventEditPopup healthSafetyEnvironmentEventEditPopup,
        SelectedHealthSafetyEnvironmentEventViewModel selectedHealthSafetyEnvironmentEventViewModel,
        WatchfulCore.EventHubs.AppEvents.AppEventHub appEventHub)
    {
        this.logger = logger;
        this.serviceProvider = serviceProvider;
        //vessel
        this.vesselViewPopup = vesselViewPopup;
        this.selectedVesselViewModel = selectedVesselViewModel;
        this.loggedVesselViewPopup = loggedVesselViewPopup;
        this.loggedVesselEditPopup = loggedVesselEditPopup;
        this.selectedLoggedVesselViewModel = selectedLoggedVesselViewModel;
        this.fishingGearViewPopup = fishingGearViewPopup;
        this.fishingGearEditPopup = fishingGearEditPopup;
        this.selectedFishingGearViewModel = selectedFishingGearViewModel;
        this.communicationViewPopup = communicationViewPopup;
        this.communicationEditPopup = communicationEditPopup;
        this.selectedCommunicationViewModel = selectedCommunicationViewModel;
        this.wildlifeViewPopup = wildlifeViewPopup;
        this.wildlifeEditPopup = wildlifeEditPopup;
        this.selectedWildlifeViewModel = selectedWildlifeViewModel;
        this.weatherEventViewPopup = weatherEventViewPopup;
        this.weatherEventEditPopup = weatherEventEditPopup;
        this.selectedWeatherEventViewModel = selectedWeatherEventViewModel;
        this.healthSafetyEnvironmentEventViewPopup = healthSafetyEnvironmentEventViewPopup;
        this.healthSafetyEnvironmentEventEditPopup = healthSafetyEnvironmentEventEditPopup;
        this.selectedHealthSafetyEnvironmentEventViewModel = selectedHealthSafetyEnvironmentEventViewModel;
        



        // A close request needs no data from the event; it only resets both observable properties.
        appEventHub.Subscribe<MapPopupCloseRequestEvent>(e =>
        {
            ClosePopup();
        });

        // The event is cast to the entity request type before dispatch.
        appEventHub.Subscribe<MapPopupOpenWithEntityRequest>(e =>
        {
            OpenPopupWithEntity((MapPopupOpenWithEntityRequest)e);
        });

        // The event is cast to the coordinate request type before dispatch.
        appEventHub.Subscribe<MapPopupOpenWithCoordinatesRequest>(e =>
        {
           OpenPopupWithCoordinates((MapPopupOpenWithCoordinatesRequest)e);
        });
    }

    /// <summary>
    /// Shows the view or edit popup for an existing map entity. The entity's runtime type selects
    /// the kind, and the request's MapPopupMode selects view or edit: the matching View mode shows
    /// the view popup, and any other mode shows the edit popup.
    /// </summary>
    private void OpenPopupWithEntity(MapPopupOpenWithEntityRequest e)
    {
        // The work is queued onto the main thread, so the property changes that bound views react
        // to are raised there, whatever thread the hub runs the handler on.
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // This is set before the type checks. If the entity matches none of the types
                // below, nothing else changes and MapPopup keeps its previous value.
                IsPopupOpen = true;
                // The checks run in order, and each matching branch returns, so at most one popup
                // is chosen per request.
                if (e.MapEntity is Vessel vessel)
                {
                    // For a vessel, any mode other than ViewVessel opens the
                    // logged-vessel edit popup, seeded from that vessel.
                    if (e.MapPopupMode == MapPopupMode.ViewVessel)
                    {
                        this.selectedVesselViewModel.TrySetSelected(vessel);
                        MapPopup = vesselViewPopup;
                    }
                    else
                    {
                        this.selectedLoggedVesselViewModel.TrySetSelected(vessel);
                        MapPopup = loggedVesselEditPopup;
                    }
                    return;
                }
                // The view model is seeded before the mode check, because the view and edit popups
                // for logged vessels read the same view model.
                if (e.MapEntity is LoggedVessel loggedVessel)
                {
                    this.selectedLoggedVesselViewModel.TrySetSelected(loggedVessel);
                    if (e.MapPopupMode == MapPopupMode.ViewLoggedVessel)
                    {
                        MapPopup = loggedVesselViewPopup;
                    }
                    else
                    {
                        MapPopup = loggedVesselEditPopup;
                    }
                    return;
                }
                if (e.MapEntity is FishingGear fishingGear)
                {
                    this.selectedFishingGearViewModel.TrySetSelected(fishingGear);
                    if (e.MapPopupMode == MapPopupMode.ViewFishingGear)
                    {
                        MapPopup = fishingGearViewPopup;
                    }
                    else
                    {
                        MapPopup = fishingGearEditPopup;
                    }
                    return;
                }
                if (e.MapEntity is Communication communication)
                {
                    this.selectedCommunicationViewModel.TrySetSelected(communication);
                    if (e.MapPopupMode == MapPopupMode.ViewCommunication)
                    {
                        MapPopup = communicationViewPopup;
                    }
                    else
                    {
                        MapPopup = communicationEditPopup;
                    }
                    return;
                }
                if (e.MapEntity is WatchfulModels.Wildlife.Wildlife wildlife)
                {
                    this.selectedWildlifeViewModel.TrySetSelected(wildlife);
                    if (e.MapPopupMode == MapPopupMode.ViewWildlife)
                    {
                        MapPopup = wildlifeViewPopup;
                    }
                    else
                    {
                        MapPopup = wildlifeEditPopup;
                    }
                    return;
                }
                if (e.MapEntity is WeatherEvent weatherEvent)
                {
                    this.selectedWeatherEventViewModel.TrySetSelected(weatherEvent);
                    if (e.MapPopupMode == MapPopupMode.ViewWeatherEvent)
                    {
                        MapPopup = weatherEventViewPopup;
                    }
                    else
                    {
                        MapPopup = weatherEventEditPopup;
                    }
                    return;
                }
                // This is the last check, so no return is needed after it.
                if (e.MapEntity is HealthSafetyEnvironmentEvent healthSafetyEnvironmentEvent)
                {
                    this.selectedHealthSafetyEnvironmentEventViewModel.TrySetSelected(healthSafetyEnvironmentEvent);
                    if (e.MapPopupMode == MapPopupMode.ViewHealthSafetyEnvironmentEvent)
                    {
                        MapPopup = healthSafetyEnvironmentEventViewPopup;
                    }
                    else
                    {
                        MapPopup = healthSafetyEnvironmentEventEditPopup;
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert is queued as a separate main-thread action, so ClosePopup below runs
                // first and the popup is cleared before the alert appears. If there is no current
                // application or main page, no alert is shown. The returned task is not awaited.
                logger.LogError(ex, ex.Message);
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
                });
                ClosePopup();
            }
        });
    }

    /// <summary>
    /// Opens an edit popup for a new item at a map position. The position is passed to the view
    /// model of the kind named by MapPopupMode. For example, EditFishingGear with a latitude and
    /// longitude seeds the fishing gear view model with them and shows the fishing gear edit popup.
    /// </summary>
    private void OpenPopupWithCoordinates(MapPopupOpenWithCoordinatesRequest e)
    {
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                IsPopupOpen = true;
                // Only Edit modes are handled here. Any other mode, including the View modes,
                // leaves MapPopup unchanged, while IsPopupOpen has already been set to true.
                if (e.MapPopupMode == MapPopupMode.EditLoggedVessel)
                {
                    this.selectedLoggedVesselViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = loggedVesselEditPopup;
                    return;
                }

                if (e.MapPopupMode == MapPopupMode.EditFishingGear)
                {
                    this.selectedFishingGearViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = fishingGearEditPopup;
                    return;
                }

                if (e.MapPopupMode == MapPopupMode.EditCommunication)
                {
                    this.selectedCommunicationViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = communicationEditPopup;
                    return;
                }
                // This mode shares the communication edit popup with EditCommunication but seeds
                // the view model through the Securitee variant.
                if (e.MapPopupMode == MapPopupMode.EditCommunicationSecuritee)
                {
                    this.selectedCommunicationViewModel.TrySetSelectedSecuritee(e.Latitude, e.Longitude);
                    MapPopup = communicationEditPopup;
                    return;
                }
                if (e.MapPopupMode == MapPopupMode.EditWildlife)
                {
                    this.selectedWildlifeViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = wildlifeEditPopup;
                    return;
                }

                if (e.MapPopupMode == MapPopupMode.EditWeatherEvent)
                {
                    this.selectedWeatherEventViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = weatherEventEditPopup;
                    return;
                }

                // This is the final mode check, so it has no return.
                if (e.MapPopupMode == MapPopupMode.EditHealthSafetyEnvironmentEvent)
                {
                    this.selectedHealthSafetyEnvironmentEventViewModel.TrySetSelected(e.Latitude, e.Longitude);
                    MapPopup = healthSafetyEnvironmentEventEditPopup;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                // Here the alert is called directly, because this code already runs inside the
                // main-thread action; its task is not awaited.
                Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
                ClosePopup();
            }
        });
    }
    /// <summary>
    /// Closes the popup by clearing MapPopup and then setting IsPopupOpen to false. It is called by
    /// the close event and by both error handlers, so an error during an open never leaves a partly
    /// chosen popup shown.
    /// </summary>
    private void ClosePopup()
    {
        // The null check skips the assignment when nothing is shown. The toolkit's setter also
        // raises no change notification when the value is unchanged.
        if (MapPopup is not null)
        {
            MapPopup = null;
        }
        // This is reset even when MapPopup was already null, which covers an open request that set
        // the flag but matched no popup.
        IsPopupOpen = false;
    }
}
