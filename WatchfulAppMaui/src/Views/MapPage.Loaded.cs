using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.Views;

public partial class MapPage
{
    private bool backgroundServicesStarted;

    /// <summary>
    /// Starts the background services the first time the map is loaded: the event hubs, the NMEA
    /// intake with the saved connections, the midnight and diagnostics services, the critical
    /// message listener, then signs the last user in again. A later load (the page shown again)
    /// starts nothing twice.
    /// </summary>
    private void MapLoaded()
    {
        ToggleMapDarkModeFilter(Microsoft.Maui.Controls.Application.Current?.RequestedTheme ?? AppTheme.Light);
        if (backgroundServicesStarted)
        {
            return;
        }
        backgroundServicesStarted = true;

        StartAppEventHub();
        StartDataCollectionService();
        StartPlaybackService();
        StartCriticalMessageListener();
        StartMidnightDatetimeService();
        StartDataProcessor();
        StartAisEntitiesService();
        StartArpaEntitiesService();
        serviceProvider.GetRequiredService<DataStreamReaderManager>().Start();
        StartDiagnosticsLogger();
        _ = StartUsersController();
    }

    /// <summary>
    /// The map's context menu at a position: copy it, or log an entry there or at the own vessel.
    /// </summary>
    private void AddDefaultMenuFlyoutItems(double latitude, double longitude)
    {
        menuFlyout.Add(new MenuFlyoutItem { Text = "Copy position", Command = new AsyncRelayCommand(() => CopyLatLongToClipboard(latitude, longitude)) });

        var entries = new (string Text, MapPopupMode Mode)[]
        {
            ("Log Vessel", MapPopupMode.EditLoggedVessel),
            ("Log Fishing Gear", MapPopupMode.EditFishingGear),
            ("Log Wildlife", MapPopupMode.EditWildlife),
            ("Log Weather", MapPopupMode.EditWeatherEvent),
            ("Log Communication", MapPopupMode.EditCommunication),
            ("Log Securite Call", MapPopupMode.EditCommunicationSecuritee),
            ("Log H.S.E. Event", MapPopupMode.EditHealthSafetyEnvironmentEvent)
        };

        var atOwnVessel = new MenuFlyoutSubItem { Text = "At Own Vessel" };
        foreach (var (text, mode) in entries)
        {
            menuFlyout.Add(new MenuFlyoutItem { Text = text, Command = new AsyncRelayCommand(() => OpenPopupWithCoordinates(mode, latitude, longitude)) });
            atOwnVessel.Add(new MenuFlyoutItem { Text = text, Command = new AsyncRelayCommand(() => OpenPopupWithOwnVesselCoordinates(mode)) });
        }
        menuFlyout.Add(atOwnVessel);
    }
}
