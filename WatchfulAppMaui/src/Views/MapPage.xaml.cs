/*
 * Hosts the map screen: a Mapsui map control under a code-built overlay of trip controls, a menu
 * bar, a popup host, a position readout, a layer list, entity filters and an entity list, all
 * bound to MapViewModel. Mouse hover converts the screen point to longitude/latitude and stores
 * it. A one-second timer turns that stored point into LORAN-C readings off the UI thread. App
 * events trigger map refreshes or a zoom to the saved default extent, and a primary tap on a
 * feature publishes a popup request. Vessel tracking runs a background polling loop that ends
 * through a cancellation token. Loading tile files or switching to the online map rebuilds the
 * layers while the view model's busy flag hides the map.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Markup.LeftToRight;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Projections;
using Mapsui.UI;
using Mapsui.UI.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Text.RegularExpressions;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.CustomContentView;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;
using WatchfulCore;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulMapsui.Managers;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.LoranCFunctions;
using Color = Microsoft.Maui.Graphics.Color;
using IWatchfulFeature = WatchfulMapsui.Features.IWatchfulFeature;
using MapBuilder = WatchfulMapsui.MapBuilder;

namespace WatchfulAppMaui.Views;

public partial class MapPage : FooterPage
{
    /// <summary>
    /// Supplies the map at construction and fresh layer sets in ResetMap, so the layer rebuild uses
    /// the same builder as the initial map.
    /// </summary>
    private readonly MapBuilder mapBuilder;
    private readonly OwnVesselService ownVesselService;
    private readonly MapViewModel mapViewModel;
    private readonly AppEventHub appEventHub;
    /// <summary>
    /// Injected and stored.
    /// </summary>
    private readonly ObservableLog logSource;
    private readonly ILogger<MapPage> logger;
    private readonly Services.ObservableMapPopupService mapPopupService;
    private readonly MapEntityListViewModel mapEntitiesListViewModel;
    private readonly MapEntityFiltersViewModel mapEntityFiltersViewModel;
    /// <summary>
    /// Provides the default extent that HandleUserOrProjectChangedEvent zooms to.
    /// </summary>
    private readonly LocalUserSettingsRepository localUserSettingsRepository;
    /// <summary>
    /// Resolves the background services started by the Start* methods below.
    /// </summary>
    private readonly IServiceProvider serviceProvider;
    private readonly IConfiguration configuration;
    /// <summary>
    /// Created in the constructor before layerList and the grid, because both read this field.
    /// </summary>
    private MapControl mapControl;
    private LayerList layerList;
    /// <summary>
    /// Updated by MapControl_Hovered with the hovered position in degrees-decimal-minutes.
    /// </summary>
    private Label mousePositionLabel = new Label() { Text = "0, 0" };
    /// <summary>
    /// Longitude in X and latitude in Y. It is written by the hover handler on the UI thread and
    /// read by the timer callback on a thread-pool thread.
    /// </summary>
    private MPoint lonLatPosition = new MPoint(0, 0);
    /// <summary>
    /// Shows the two LORAN-C readings built by UpdateLoranC.
    /// </summary>
    private Label loranCLabel = new Label() { Text = "W 0, H 0" };

    /// <summary>
    /// The point last converted to LORAN-C, so UpdateLoranC does no work while the pointer stays
    /// still.
    /// </summary>
    private MPoint previousLonLatPosition = new MPoint(0, 0);
    /// <summary>
    /// A single flyout attached to the map as its context menu; each secondary tap clears it and
    /// refills it for the tapped point.
    /// </summary>
    private MenuFlyout menuFlyout = new MenuFlyout();
    /// <summary>
    /// A black layer at 15% opacity laid over the map in dark theme. InputTransparent lets taps and
    /// hover pass through to the map underneath.
    /// </summary>
    private Microsoft.Maui.Controls.Border mapDarkModeFilter = new Microsoft.Maui.Controls.Border()
    {
        BackgroundColor = Colors.Black,
        Opacity = 0.15,
        InputTransparent = true
    };

    /// <summary>
    /// Kept in a field so the running timer stays referenced for the life of the page; it fires
    /// UpdateLoranC every second.
    /// </summary>
    System.Threading.Timer loranCTimer;
    /// <summary>
    /// Replaced on each tracking run and disposed when that run ends. Cancelling it is how a second
    /// press of the track button stops the loop.
    /// </summary>
    private CancellationTokenSource? trackingVesselTokenSource;

    public MapPage(
        OwnVesselService ownVesselService,
        MapViewModel mapViewModel,
        MapBuilder mapBuilder,
        MapRefresher mapRefresher,
        AppEventHub appEventHub,
        ObservableLog logSource,
        ILogger<MapPage> logger,
        Services.ObservableMapPopupService mapPopupService,
        MapEntityListViewModel mapEntitiesListViewModel,
        MapEntityFiltersViewModel mapEntityFiltersViewModel,
        LocalUserSettingsRepository localUserSettingsRepository,
        IServiceProvider serviceProvider,
        IConfiguration configuration)
    {
        this.ownVesselService = ownVesselService;
        this.mapViewModel = mapViewModel;
        this.mapBuilder = mapBuilder;
        this.appEventHub = appEventHub;
        this.logSource = logSource;
        this.logger = logger;
        this.mapPopupService = mapPopupService;
        this.mapEntitiesListViewModel = mapEntitiesListViewModel;
        this.mapEntityFiltersViewModel = mapEntityFiltersViewModel;
        this.localUserSettingsRepository = localUserSettingsRepository;
        this.serviceProvider = serviceProvider;
        this.configuration = configuration;
        // A project change re-zooms the map to the user's saved default extent.
        appEventHub.Subscribe<ClientProjectStateChanged>(e =>
        {
            HandleUserOrProjectChangedEvent();
        });

        // The order matters: the layer list reads the map's layers, and CreateGridLayout places
        // both mapControl and layerList, so both fields must be set first.
        mapControl = CreateMapControl(mapBuilder);
        layerList = CreateLayerList(mapControl);

        // Every binding in the overlay resolves against MapViewModel unless it sets its own
        // source, as the popup wrapper does.
        BindingContext = mapViewModel;

        Content = CreateGridLayout();

        // Each of these three events causes a full refresh through the shared refresher, which is
        // given the control just below.
        appEventHub.Subscribe<MapRefreshRequestEvent>(e => { mapRefresher.Refresh(); });
        appEventHub.Subscribe<MapEntityFilterStateChanged>(e => { mapRefresher.Refresh(); });

        appEventHub.Subscribe<MapEntityFiltersReset>(e => { mapRefresher.Refresh(); });
        mapRefresher.Initialize(mapControl);

        // Runs on a thread-pool thread, first after 1000 ms and then every 1000 ms, which is why
        // UpdateLoranC dispatches its label change to the UI thread.
        loranCTimer = new System.Threading.Timer((s) =>
        {
            UpdateLoranC();
        }, null, 1000, 1000);

        // The theme subscription is only attached when an application instance exists.
        if (Microsoft.Maui.Controls.Application.Current != null)
        {
            Microsoft.Maui.Controls.Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
        }

        // MapLoaded is deferred to the Loaded event so that it runs only after the page is in the
        // visual tree.
        this.Loaded += (s, e) =>
        {
            MapLoaded();
        };
    }

    /// <summary>
    /// The filter is shown only for AppTheme.Dark; Light, Unspecified and the default argument all
    /// hide it. The change is marshalled to the main thread because theme events may arrive on
    /// another thread.
    /// </summary>
    private void ToggleMapDarkModeFilter(AppTheme appTheme = AppTheme.Light)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            mapDarkModeFilter.IsVisible = appTheme == AppTheme.Dark;
        });
    }

    private void Current_RequestedThemeChanged(object? sender, AppThemeChangedEventArgs e)
    {
        ToggleMapDarkModeFilter(e.RequestedTheme);
    }

    private void HandleUserOrProjectChangedEvent()
    {
        // Zooming needs a viewport with a size. Before layout, the zoom is attached to the map's
        // ViewportInitialized instead and runs 500 ms after the viewport has its size.
        if (!mapControl.Map.Navigator.Viewport.HasSize())
        {
            // The navigator is captured now so the delayed zoom uses this map's navigator.
            var n = mapControl.Map.Navigator;
            mapControl.Map.ViewportInitialized += (s, e) =>
            {
                Task.Delay(500)
                .ContinueWith(t =>
                {
                    n.ZoomToBox(localUserSettingsRepository.GetDefaultExtent());
                });
            };
        }
        else
        {
            mapControl.Map.Navigator.ZoomToBox(localUserSettingsRepository.GetDefaultExtent());
        }
    }

    private MapControl CreateMapControl(MapBuilder mapBuilder)
    {
        // The map comes from MapBuilder; the hover handler receives this local control so it
        // converts positions with its own viewport.
        var mapControl = new MapControl();
        mapControl.Map = mapBuilder.Create();
        mapControl.Hovered += (s, e) => MapControl_Hovered(mapControl, e);
        

        // Separate recognizers split clicks by mouse button: the primary button opens entity
        // popups and the secondary button fills the context menu.
        var primaryTapGesture = new TapGestureRecognizer()
        {
            Buttons = ButtonsMask.Primary
        };
        primaryTapGesture.Tapped += Primary_Tapped;
        mapControl.GestureRecognizers.Add(primaryTapGesture);

        var secondaryTapGesture = new TapGestureRecognizer()
        {
            Buttons = ButtonsMask.Secondary
        };
        // The flyout is attached before the secondary tap handler, so the menu already belongs to
        // the control when Secondary_Tapped fills it.
        CreateMenuFlyout(mapControl);
        secondaryTapGesture.Tapped += Secondary_Tapped;
        mapControl.GestureRecognizers.Add(secondaryTapGesture);

        return mapControl;
    }

    private void MapControl_Hovered(MapControl mapControl, HoveredEventArgs e)
    {
        // The screen pixel becomes a world coordinate in spherical Mercator metres, which ToLonLat
        // then turns into degrees.
        var mouseScreenPosition = mapControl.Map.Navigator.Viewport.ScreenToWorld(e.ScreenPosition.X, e.ScreenPosition.Y);
        lonLatPosition = SphericalMercator.ToLonLat(mouseScreenPosition);

        // Latitude comes first, from Y, then longitude, from X, each in degrees and decimal
        // minutes to three decimal places.
        string formattedLatLon = Geographic.LatitudeDDM(lonLatPosition.Y, 3) + ", " + Geographic.LongitudeDDM(lonLatPosition.X, 3);
        mousePositionLabel.Text = formattedLatLon;
    }

    /// <summary>
    /// async void because it is an event handler; any exception from the write is not observed by a
    /// caller.
    /// </summary>
    private async void Primary_Tapped(object? sender, TappedEventArgs e)
    {
        // The position can be null when the platform cannot report it relative to the map, and
        // then the tap is ignored.
        var mousePosition = e.GetPosition(mapControl);
        if (mousePosition is null) { return; }
        // Hit-tests the tapped pixel and takes the first record whose feature is an
        // IWatchfulFeature. Taps on other features, or on empty map, give null and publish
        // nothing.
        var feature = mapControl.GetMapInfo(new MPoint(mousePosition.Value.X, mousePosition.Value.Y))?.MapInfoRecords.Select(r => r.Feature).OfType<IWatchfulFeature>().FirstOrDefault();
        if (feature is not null)
        {
            // The popup is not opened here. A request carrying the entity and its own view mode
            // goes onto the app event channel for the popup service to handle.
            await appEventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(feature.Entity.ViewMode, feature.Entity));
        }
    }

    private void CreateMenuFlyout(MapControl mapControl)
    {
        // Registers the shared menuFlyout as the control's context flyout.
        Microsoft.Maui.Controls.FlyoutBase.SetContextFlyout(mapControl, menuFlyout);
    }

    private void Secondary_Tapped(object? sender, TappedEventArgs e)
    {
        var mousePosition = e.GetPosition(mapControl);
        if (mousePosition is not null)
        {
            // Items from the previous right-click are removed before the items for the new point
            // are added.
            menuFlyout.Clear();
            // Uses the same screen-to-world-to-lon/lat path as hovering, then passes latitude (Y)
            // before longitude (X).
            var lonLatPosition = SphericalMercator.ToLonLat(mapControl.Map.Navigator.Viewport.ScreenToWorld(mousePosition.Value.X, mousePosition.Value.Y));
            AddDefaultMenuFlyoutItems(lonLatPosition.Y, lonLatPosition.X);
        }
    }

    private async Task CopyLatLongToClipboard(double latitude, double longitude)
    {
        // Clipboard access is forced onto the main thread.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // The text is latitude, a space, then longitude, formatted with the current culture.
            // For example, 41.5 and -70.25 give "41.5 -70.25", while a comma-decimal culture would
            // write "41,5".
            await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync($"{latitude} {longitude}");
        });
    }

    private async Task OpenPopupWithOwnVesselCoordinates(MapPopupMode mapPopupMode)
    {
        var ownVessel = ownVesselService.OwnVessel;
        // A latitude or longitude of exactly 0 is treated the same as a missing vessel, so a fix
        // on the equator or the prime meridian reports the error instead.
        if (ownVessel is not null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
        {
            await OpenPopupWithCoordinates(mapPopupMode, ownVessel.Latitude, ownVessel.Longitude);
        }
        else
        {
            await Microsoft.Maui.Controls.Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
        }
    }

    private async Task OpenPopupWithCoordinates(MapPopupMode mapPopupMode, double latitude, double longitude)
    {
        // Like entity popups, coordinate popups are requested through the event hub, not opened
        // directly.
        await appEventHub.Events.Writer.WriteAsync(new MapPopupOpenWithCoordinatesRequest(mapPopupMode, latitude, longitude));
    }

    private void TrackOwnVesselButtonClicked(object? sender, EventArgs e)
    {
        // Only a Button sender is handled, since the button's text holds the tracking state.
        if (sender is Microsoft.Maui.Controls.Button button)
        {
            ToggleTrackingButtonState(button);
        }
    }

    private async void ToggleTrackingButtonState(Microsoft.Maui.Controls.Button button)
    {
        // The button text acts as the state flag: "Track Vessel" means idle and starts tracking,
        // and any other text means tracking is running and cancels it.
        if (button.Text == "Track Vessel")
        {
            if (ownVesselService.OwnVessel is not null)
            {
                MainThread.BeginInvokeOnMainThread(() => button.Text = "Stop Tracking");
                // This await returns only after the tracking loop ends, whether it was cancelled
                // or stopped by an error. Only then is the label reset.
                await StartTrackingVessel(button);

                // BeginInvokeOnMainThread is needed because StartTrackingVessel resumes with
                // ConfigureAwait(false) and may continue on a pool thread.
                MainThread.BeginInvokeOnMainThread(() => button.Text = "Track Vessel");
            }
            else
            {
                Microsoft.Maui.Controls.Application.Current?.MainPage?.DisplayAlert("Error", "Own Vessel not found.", "Ok");
            }
        }
        else
        {
            // Cancellation is only requested here. The loop notices it on its next check, and
            // StartTrackingVessel then disposes the source.
            trackingVesselTokenSource?.Cancel();
        }
    }

    private async Task StartTrackingVessel(Microsoft.Maui.Controls.Button button)
    {
        // Each run gets a new token source, which is disposed in the finally block below when the
        // run ends.
        this.trackingVesselTokenSource = new CancellationTokenSource();
        try
        {
            this.logger.LogInformation("Starting to Track Vessel.");
            // The polling loop runs on a pool thread so its Thread.Sleep does not block the UI.
            await Task.Run(() => TrackingVessel(button, trackingVesselTokenSource.Token)).ConfigureAwait(false);
        }
        catch (OperationCanceledException oce)
        {
            // Cancellation is logged as information and any other failure as an error. Either way
            // the method returns normally, so the caller always restores the button text.
            this.logger.LogInformation(oce, "Stopped Tracking Vessel.");
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, ex.Message);
        }
        finally
        {
            this.trackingVesselTokenSource.Dispose();
        }
    }

    private void TrackingVessel(Microsoft.Maui.Controls.Button button, CancellationToken token)
    {
        // Polls about twice a second while a vessel is present. Each pass re-reads OwnVessel, so
        // the map follows position updates.
        while (!token.IsCancellationRequested)
        {
            var ownVessel = ownVesselService.OwnVessel;
            if (ownVessel is not null)
            {
                // The vessel's longitude and latitude are projected to spherical Mercator so
                // CenterOn receives map coordinates.
                MPoint point = SphericalMercator.FromLonLat(ownVessel.Longitude, ownVessel.Latitude).ToMPoint();
                mapControl.Map.Navigator.CenterOn(point);
                System.Threading.Thread.Sleep(500);
            }
            else
            {
                // If the vessel disappears, the toggle is re-entered; with the button showing
                // "Stop Tracking", it takes the cancel branch and the loop exits on its next
                // check.
                ToggleTrackingButtonState(button);
            }
        }
    }

    private static void SnapshotButtonClicked(MapControl mapControl)
    {
        // Builds the file name from the invariant-culture local time plus "_snapshot.png". The
        // invariant general format contains slashes, a space and colons.
        string time = DateTime.Now.ToString(CultureInfo.InvariantCulture) + "_snapshot.png";
        // The character class covers * ' " : / _ & # ^ @ and -. Each match becomes a space, and
        // then every space becomes an underscore. The result keeps only digits and underscores
        // before ".png", so the underscore in "_snapshot" survives.
        Regex rgx = new Regex("[*'\":/_&#^@-]");
        time = rgx.Replace(time, " ");
        time = time.Replace(" ", "_");
        // The PNG is written to the user's Desktop folder.
        string? screenshotPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), time);
        if (mapControl.Map != null)
        {
            // Renders the current viewport and layers to an in-memory bitmap and writes it without
            // changing what is on screen.
            var bitmapStream = mapControl.Renderer.RenderToBitmapStream(mapControl.Map.Navigator.Viewport, mapControl.Map.Layers, mapControl.Map.RenderService);
            if (bitmapStream != null)
            {
                System.IO.File.WriteAllBytes(screenshotPath ?? "", bitmapStream.ToArray());
            }
        }
    }

    private async void LoadTilefileButtonClicked(object? sender, EventArgs e)
    {
        try
        {
            // The picker filter lists file types for WinUI only.
            var customFileType = new Dictionary<DevicePlatform, IEnumerable<string>>
                        {
                            { DevicePlatform.WinUI, new[] { "mbtiles", "shp" } },
                        };
            PickOptions options = new PickOptions()
            {
                FileTypes = new FilePickerFileType(customFileType),
            };

            var file = await FilePicker.Default.PickAsync(options);

            if (file != null)
            {
                // Setting busy hides the map and disables the load and online-map buttons through
                // their bindings, and it shows the activity indicator.
                mapViewModel.ToggleIsBusyStateCommand.Execute(true);
                // ConfigureAwait(true) resumes on the UI context, so the command, ResetMap and the
                // layer list run on the UI thread.
                await Task.Delay(1000).ConfigureAwait(true);
                string extension = Path.GetExtension(file.FullPath);
                // The extension check uses ordinal, case-sensitive comparison, so ".MBTILES" or
                // ".SHP" fall through to the ArgumentException.
                if (extension == ".mbtiles")
                {
                    TileFileManager.ImportMbtilesFile(file.FullPath);
                }
                else if (extension == ".shp")
                {
                    TileFileManager.ImportShapeFile(file.FullPath);
                }
                else
                {
                    // Thrown into the catch below, which logs it and shows its message in an
                    // alert.
                    throw new ArgumentException("Incorrect file format");
                }

                // Marks the map as offline so the "Switch to Online Map" button becomes visible.
                mapViewModel.ToggleIsUsingOnlineMapStateCommand.Execute(false);
                var map = mapControl?.Map;
                if (map is not null) { ResetMap(map); }
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, $"An exception occurred when trying to load shapefile: '{ex.Message}'");
            Microsoft.Maui.Controls.Application.Current?.MainPage?.DisplayAlert("Error", $"{ex.Message}", "Ok");
        }
        finally
        {
            // Runs on success, on error and on a bad extension alike. A cancelled picker returns
            // null and never sets busy, so clearing it then changes nothing.
            mapViewModel.ToggleIsBusyStateCommand.Execute(false);
        }
    }

    private async void OnlineMapButtonClicked(object sender, EventArgs e)
    {
        var mainPage = Microsoft.Maui.Controls.Application.Current?.MainPage;
        if (mainPage is not null)
        {
            // Nothing happens unless the user confirms, because the tile folder is cleared.
            if (await mainPage.DisplayAlert("Warning", "Switching to online map will DELETE the locally stored tile files. Are you sure you want to procceed?", "Yes", "Cancel"))
            {
                try
                {
                    mapViewModel.ToggleIsBusyStateCommand.Execute(true);
                    await Task.Delay(1000).ConfigureAwait(true);
                    // Local tile files are removed before ResetMap rebuilds layers from the
                    // builder.
                    TileFileManager.TryClearFolder();
                    var map = mapControl?.Map;
                    if (map is not null) { ResetMap(map); }
                    // Set only after a successful reset. If anything above throws, the offline
                    // flag stays and the user sees a generic error.
                    mapViewModel.ToggleIsUsingOnlineMapStateCommand.Execute(true);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, ex.Message);
                    await mainPage.DisplayAlert("Error", "Something went wrong. Please try again.", "Ok");
                }
                finally
                {
                    mapViewModel.ToggleIsBusyStateCommand.Execute(false);
                }
            }
        }
    }

    private void ResetMap(Map map)
    {
        // Clears all layers and adds a new set from MapBuilder. The layer list is then
        // re-initialised so its entries match the new collection.
        map.Layers.Clear();
        map.Layers.Add(mapBuilder.CreateLayers().ToArray());
        layerList.Initialize(map.Layers);
    }

    private void UpdateLoranC()
    {
        // The timer fires every second, but the conversion only reruns after the hover handler
        // stores a different point.
        if (this.lonLatPosition.Equals(this.previousLonLatPosition))
        {
            return;
        }
        // Converts the latest hovered latitude (Y) and longitude (X) against the NorthEastUsChain.
        // Stations at indexes 1 and 3 are the two readings shown.
        GroupRepetitionInterval loranCInfo = LoranC.LatLongtoLoranC(lonLatPosition.Y, lonLatPosition.X, LoranChains.NorthEastUsChain);

        // Rounds to two places, then formats with "n" under the invariant culture, which adds
        // group separators. For example, 13245.678 rounds to 13245.68 and shows as "13,245.68".
        string loran1Time = string.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(loranCInfo.Stations[1].TimeInSeconds, 2));
        string loran3Time = string.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(loranCInfo.Stations[3].TimeInSeconds, 2));
        string loranCString = $"{loranCInfo.Stations[1]._designation} - {loran1Time}, {loranCInfo.Stations[3]._designation} - {loran3Time}";
        // The label must be set on the UI thread, as this code runs on the timer's thread.
        this.Dispatcher.Dispatch(() =>
        {
            loranCLabel.Text = loranCString;
        });
        // Records the converted point so the next tick skips the work until the mouse moves.
        previousLonLatPosition = lonLatPosition;
    }

    private Microsoft.Maui.Controls.Grid CreateGridLayout()
    {
        // One cell holds the layers on top of each other in child order: the map, the dark filter,
        // the overlay, then the busy spinner. The map is hidden and the spinner shown while IsBusy
        // is true.
        return new Microsoft.Maui.Controls.Grid()
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
            },
            Children =
            {
                mapControl.Bind(
                    Microsoft.Maui.Controls.VisualElement.IsVisibleProperty,
                    nameof(MapViewModel.IsBusy),
                    converter: new InvertedBoolConverter()),
                this.mapDarkModeFilter,
                CreateMapControlOverlay(mapEntitiesListViewModel),
                new Microsoft.Maui.Controls.ActivityIndicator().Bind(
                    Microsoft.Maui.Controls.ActivityIndicator.IsRunningProperty,
                    nameof(MapViewModel.IsBusy)).Bind(
                    Microsoft.Maui.Controls.VisualElement.IsVisibleProperty,
                    nameof(MapViewModel.IsBusy)),
            },
        };
    }

    private Microsoft.Maui.Controls.Grid CreateMapControlOverlay(MapEntityListViewModel mapEntityListViewModel)
    {
        // Six rows by three columns. The 324-wide side columns hold the popup (left) and layer
        // list (right), and the star row 2 takes the remaining map height between the bars above
        // and the filters and list below.
        return new Microsoft.Maui.Controls.Grid()
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },

                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
            },
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(324, GridUnitType.Absolute) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(324, GridUnitType.Absolute) },
            },
            Children =
            {
                // Top Bar
                CreateTripLayout()
                    .Row(0)
                    .Column(0)
                    .ColumnSpan(3),

                // Top Menu Bar
                CreateMenuBarStackLayout()
                    .Row(1)
                    .Column(0)
                    .ColumnSpan(2)
                    .Margins(left: 5),

                // Layer List Toggle Button
                CreateLayerListToggleImageButton()
                    .Row(1)
                    .Column(2)
                    .Margins(right: 5),

                // Map Popup
                CreateMapPopupWrapper()
                    .Row(2)
                    .Column(0)
                    .Margin(5),
                CreateMousePositionView()
                    .Row(2)
                    .Column(1)
                    .CenterHorizontal()
                    .Bottom(),
                layerList
                    .Row(2)
                    .Column(2)
                    .Right()
                    .Margins(right: 5),

                // Map Entity Filters
                MapEntityFiltersBuilder.CreateFiltersLayout(this.logger, this.mapEntityFiltersViewModel)
                    .Row(3)
                    .ColumnSpan(3),

                // Map Entities ListView
                MapEntityListBuilder.CreateListView(this.mapEntitiesListViewModel, this.appEventHub)
                    .Row(4)
                    .ColumnSpan(3)
                    .Bind(
                        IsVisibleProperty,
                        nameof(MapViewModel.IsListViewVisible),
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MapViewModel), 1)),
            },
        };
    }

    /// <summary>
    /// Styles are looked up by key, and each is applied only if the lookup returns one.
    /// </summary>
    private Microsoft.Maui.Controls.Grid CreateTripLayout()
    {
        var pickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");
        var buttonStyle = ApplicationWrapper.TryGetStyle("smButtonStyle");
        var converter = new BindingEnumConverter<VesselStatusType>();
        return new Microsoft.Maui.Controls.Grid()
        {
            RowDefinitions = new RowDefinitionCollection { new RowDefinition(30) },
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            Style = ApplicationWrapper.TryGetStyle("themedGridStyle"),
            Children =
            {
                new Microsoft.Maui.Controls.Button()
                {
                    // The trip button's text and command both come from the view model.
                    Style = buttonStyle
                }
                .Bind(
                    prop: Microsoft.Maui.Controls.Button.TextProperty,
                    path: nameof(MapViewModel.TripText))
                .BindCommand(path: nameof(MapViewModel.ToggleTripStateCommand))
                .Column(0),

                new Microsoft.Maui.Controls.Picker()
                {
                    WidthRequest = 250,
                    Style = pickerStyle,
                    SelectedIndex = 0,
                    ItemsSource = VesselStatusTypeExtensions.GetDescriptionList()
                }
                .Bind(
                    prop: Microsoft.Maui.Controls.Picker.SelectedIndexProperty,
                    path: nameof(MapViewModel.VesselStatusType),
                    mode: BindingMode.TwoWay,
                    converter: converter)
                .Bind(
                    IsEnabledProperty,
                    nameof(MapViewModel.AbleToChangeVesselStatus))
                .Column(1),

                new Microsoft.Maui.Controls.Button() { Text = "Save", Style = buttonStyle }
                .Bind(
                    prop: Microsoft.Maui.Controls.Button.IsVisibleProperty,
                    path: nameof(MapViewModel.AbleToSaveState))
                .BindCommand(path: nameof(MapViewModel.SaveVesselStatusCommand))
                .Column(2),

                new Microsoft.Maui.Controls.Button() { Text = "Reset", Style = buttonStyle }
                .Bind(
                    prop: Microsoft.Maui.Controls.Button.IsVisibleProperty,
                    path: nameof(MapViewModel.AbleToSaveState))
                .BindCommand(path: nameof(MapViewModel.ResetVesselStatusCommand))
                .Column(3),
            },
        };
    }

    private HorizontalStackLayout CreateMenuBarStackLayout()
    {
        return new HorizontalStackLayout()
        {
            HeightRequest = 30,
            Spacing = 2,
            Children =
            {
                new Microsoft.Maui.Controls.Button()
                {
                    // Track Vessel shows only while logged in. Load Tilefile and Switch to Online
                    // Map are disabled while busy, and the online switch shows only when the
                    // offline map is in use.
                    Padding = 5,
                    HeightRequest = 30,
                    FontSize = 12,
                    Text = "Track Vessel",
                }.Invoke(button => button.Clicked += TrackOwnVesselButtonClicked)
                .Bind(
                    prop: Microsoft.Maui.Controls.Button.IsVisibleProperty,
                    path: nameof(MapViewModel.IsLoggedIn)),

                new Microsoft.Maui.Controls.Button()
                {
                    Padding = 5,
                    HeightRequest = 30,
                    FontSize = 12,
                    Text = "Take a Snapshot",
                }.Invoke(button => button.Clicked += (s, e) => SnapshotButtonClicked(mapControl)),

                new Microsoft.Maui.Controls.Button()
                {
                    Padding = 5,
                    HeightRequest = 30,
                    FontSize = 12,
                    Text = "Load Tilefile",
                }.Invoke(button => button.Clicked += LoadTilefileButtonClicked)
                .Bind(
                    prop: Microsoft.Maui.Controls.Button.IsEnabledProperty,
                    path: nameof(MapViewModel.IsBusy),
                    converter: new InvertedBoolConverter()),

                new Microsoft.Maui.Controls.Button()
                {
                    Padding = 5,
                    HeightRequest = 30,
                    FontSize = 12,
                    Text = "Switch to Online Map",
                }.Bind(
                    prop: Microsoft.Maui.Controls.Button.IsVisibleProperty,
                    path: nameof(MapViewModel.IsUsingOnlineMap),
                    converter: new InvertedBoolConverter())
                 .Bind(
                    prop: Microsoft.Maui.Controls.Button.IsEnabledProperty,
                    path: nameof(MapViewModel.IsBusy),
                    converter: new InvertedBoolConverter()).Invoke(button => button.Clicked += OnlineMapButtonClicked),

                new Microsoft.Maui.Controls.Button()
                {
                    Padding = 5,
                    HeightRequest = 30,
                    FontSize = 12,
                    Text = "Toggle List View",
                }.BindCommand(path: nameof(MapViewModel.ToggleListViewVisibilityCommand)),
            },
        };
    }

    /// <summary>
    /// The wrapper binds to the popup service, not MapViewModel. It ignores input while no popup is
    /// open, so its 334-wide area does not block taps on the map, and its content is whatever popup
    /// the service exposes.
    /// </summary>
    private Microsoft.Maui.Controls.ContentView CreateMapPopupWrapper()
    {
        return new Microsoft.Maui.Controls.ContentView()
        {
            BindingContext = mapPopupService,
            WidthRequest = 334,
            BackgroundColor = Colors.Transparent,
            InputTransparent = true,
        }
        .Bind(
            prop: Microsoft.Maui.Controls.ContentView.InputTransparentProperty,
            path: nameof(mapPopupService.IsPopupOpen),
            converter: new InvertedBoolConverter())
        .Bind(
            prop: Microsoft.Maui.Controls.ContentView.ContentProperty,
            path: nameof(mapPopupService.MapPopup))
        .Left();
    }

    /// <summary>
    /// The half-transparent readout under the map shows the hover position and the LORAN-C
    /// readings. InputTransparent keeps it from blocking map gestures.
    /// </summary>
    private Microsoft.Maui.Controls.Border CreateMousePositionView()
    {
        return new Microsoft.Maui.Controls.Border()
        {
            Opacity = 0.5,
            Padding = new Thickness(10),
            Margin = new Thickness(10),
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle()
            {
                CornerRadius = 10,
            },
            InputTransparent = true,
            Content = new VerticalStackLayout()
                {
                    Children =
                    {
                        mousePositionLabel,
                        loranCLabel,
                    },
                },
        };
    }

    /// <summary>
    /// Only toggles IsLayerListVisible through the view model command; the layer list's visibility
    /// is bound to that property.
    /// </summary>
    private ImageButton CreateLayerListToggleImageButton()
    {
        return new ImageButton()
        {
            Padding = new Microsoft.Maui.Thickness(2),
            CornerRadius = 8,
            BackgroundColor = Colors.Transparent,
            WidthRequest = 35,
            HeightRequest = 35,
            Aspect = Aspect.AspectFill,
            Source = "layer_svgrepo_com.png"
        }
        .Right()
        .BindCommand(path: nameof(MapViewModel.ToggleLayerListVisibilityCommand));
    }

    /// <summary>
    /// Visibility is bound to IsLayerListVisible, and the list starts with the map's current
    /// layers. ResetMap re-initialises it whenever the layers are rebuilt.
    /// </summary>
    private LayerList CreateLayerList(MapControl mapControl)
    {
        var layerList = new CustomContentView.LayerList()
        {
            HorizontalOptions = LayoutOptions.End,
            WidthRequest = 370,
        }.Bind(
            prop: Microsoft.Maui.Controls.ContentView.IsVisibleProperty,
            path: nameof(MapViewModel.IsLayerListVisible));

        layerList.Initialize(mapControl.Map?.Layers);

        return layerList;
    }

    /// <summary>
    /// Each Start* helper resolves one service from the container and calls its Start.
    /// GetRequiredService throws InvalidOperationException if that type is not registered.
    /// </summary>
    private async Task StartUsersController()
    {
        var userController = serviceProvider.GetRequiredService<UsersController>();
        await userController.Start();
    }
    /// <summary>
    /// This resolves the hub from the container, not from the appEventHub field.
    /// </summary>
    private void StartAppEventHub()
    {
        var appEventHub = serviceProvider.GetRequiredService<AppEventHub>();
        appEventHub.Start();
    }

    private void StartMidnightDatetimeService()
    {
        var midnightDatetimeService = serviceProvider.GetRequiredService<MidnightDatetimeService>();
        midnightDatetimeService.Start();
    }

    private void StartCriticalMessageListener()
    {
        var criticalMessageListener = serviceProvider.GetRequiredService<Services.CriticalMessageListener>();
        criticalMessageListener.Start();
    }

    private void StartAisEntitiesService()
    {
        var aisEntitiesService = serviceProvider.GetRequiredService<AisEntitiesService>();
        aisEntitiesService.Start();
    }

    private void StartArpaEntitiesService()
    {
        var arpaService = serviceProvider.GetRequiredService<ArpaEntitiesService>();
        arpaService.Start();
    }

    /// <summary>
    /// Starts the DataStreamEventHub held under the local name dataStreamIngestor.
    /// </summary>
    private void StartDataCollectionService()
    {
        var dataStreamIngestor = serviceProvider.GetRequiredService<WatchfulCore.EventHubs.DataStreamEvents.DataStreamEventHub>();
        dataStreamIngestor.Start();
    }

    /// <summary>
    /// Starts the StreamDataProcessor resolved from the container.
    /// </summary>
    private void StartDataProcessor()
    {
        var dataProcessor = serviceProvider.GetRequiredService<WatchfulCore.DataInput.StreamDataProcessor>();
        dataProcessor.Start();
    }

    /// <summary>
    /// Starts the PlaybackEventHub resolved from the container.
    /// </summary>
    private void StartPlaybackService()
    {
        var playbackService = serviceProvider.GetRequiredService<WatchfulCore.EventHubs.PlaybackEvents.PlaybackEventHub>();
        playbackService.Start();
    }

    /// <summary>
    /// Starts the DiagnosticsLogger resolved from the container.
    /// </summary>
    private void StartDiagnosticsLogger()
    {
        var diagnosticsLogger = serviceProvider.GetRequiredService<DiagnosticsLogger>();
        diagnosticsLogger.Start();
    }
}
