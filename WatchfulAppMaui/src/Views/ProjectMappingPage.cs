/*
 * Builds a page whose left column lists export buttons and whose right column shows a map, with
 * both bound to the view model that the constructor sets as BindingContext. Each button runs a
 * view model command and is paired with a spinner that reads the same command's IsRunning. The map
 * is bound to the view model's Map property. A translucent black overlay sits over the map and is
 * shown only while the app theme is Dark, and app theme-change events keep it in step.
 */
using Mapsui.UI.Maui;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using WatchfulAppMaui.ViewModels;
using MapControl = Mapsui.UI.Maui.MapControl;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace WatchfulAppMaui.Views;

public class ProjectMappingPage : FooterPage
{
    /// <summary>
    /// Black at 15% opacity darkens the map. InputTransparent lets taps and gestures pass through
    /// to the map underneath.
    /// </summary>
    Microsoft.Maui.Controls.Border mapDarkModeFilter = new()
    {
        BackgroundColor = Colors.Black,
        Opacity = 0.15,
        InputTransparent = true
    };

    public ProjectMappingPage(ProjectMappingViewModel projectMappingViewModel)
    {
        BindingContext = projectMappingViewModel;

        MapControl mapControl = CreateMapControl();


        // nameof turns the view model's command properties into binding path strings, so renaming
        // a command property breaks the build instead of silently breaking a binding.
        const string sendCommonReportCommand = nameof(ProjectMappingViewModel.SendCommonReportCommand);
        const string sendOLEXReportCommand = nameof(ProjectMappingViewModel.SendOLEXReportCommand);
        const string sendPsea360ReportCommand = nameof(ProjectMappingViewModel.SendPSEAFullAreaCommand);
        const string sendFurnoFullAreaStandardReportCommand = nameof(ProjectMappingViewModel.SendFURNOFullAreaCommand);
        const string sendHaiyangCommand = nameof(ProjectMappingViewModel.SendHaiyangCommand);
        const string sendSodenaCommand = nameof(ProjectMappingViewModel.SendSodenaCommand);
        const string sendHondexCommand = nameof(ProjectMappingViewModel.SendHondexCommand);
        const string SendECDISRtzCommand = nameof(ProjectMappingViewModel.SendECDISRtzCommand);        
        const string SendLowranceCommand = nameof(ProjectMappingViewModel.SendLowranceCommand);        
        const string SendTraxCommand = nameof(ProjectMappingViewModel.SendTraxCommand);        

        // Column 0 is fixed at 250 units for the button list, and column 1 takes the remaining
        // width for the map.
        Grid grid = new()
        {
            new RowDefinition(GridLength.Star),
            new ColumnDefinition(250),
            new ColumnDefinition(GridLength.Star),

            new VerticalStackLayout
            {
                Margin = 20,
                Spacing = 20,
                Children =
                {
                    new Label
                        {
                            Text = "Export Plotter Files", FontAttributes = FontAttributes.Bold,FontSize = 18
                        }, 
                    new Label
                        {
                            Text = "Warning: Some file exports might take a while to generate.",
                            TextColor = Colors.Orange,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12
                        }, 
                    new ScrollView
                    {
                        Content = new VerticalStackLayout
                            {
                                Spacing = 20,
                                Children =
                                {
                                    CreateActivityIndicatorLayout("Export Common Files", sendCommonReportCommand),
                                    CreateActivityIndicatorLayout("Export Olex", sendOLEXReportCommand),
                                    CreateActivityIndicatorLayout("Export Windplots", sendPsea360ReportCommand),
                                    CreateActivityIndicatorLayout("Export Furuno NavNet", sendFurnoFullAreaStandardReportCommand),
                                    CreateActivityIndicatorLayout("Export Haiyang / Si-Tex", sendHaiyangCommand),
                                    CreateActivityIndicatorLayout("Export Sodena", sendSodenaCommand),
                                    CreateActivityIndicatorLayout("Export HONDEX", sendHondexCommand),
                                    CreateActivityIndicatorLayout("Export ECDIS", SendECDISRtzCommand),
                                    CreateActivityIndicatorLayout("Export Lowrance", SendLowranceCommand),
                                    CreateActivityIndicatorLayout("Export TRAX", SendTraxCommand),
                                }
                            }
                    }
                }
            }.Row(0).Column(0),
            mapControl.Row(0).Column(1),
            
            mapDarkModeFilter.Row(0).Column(1),
        };
        
        Content = grid;

        // Without an Application instance there is no theme to read, so no theme handling is set
        // up.
        if(Application.Current is not null)
        {
            Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;

            // Sets the filter's initial visibility from the user-selected theme. Later changes
            // come from the event's RequestedTheme.
            ToggleMapDarkModeFilter(Application.Current.UserAppTheme);
        }
    }

    /// <summary>
    /// Each row binds to one command property by name, such as SendOLEXReportCommand. The button
    /// and the spinner both read that command's IsRunning at the path
    /// "SendOLEXReportCommand.IsRunning".
    /// </summary>
    private static HorizontalStackLayout CreateActivityIndicatorLayout(string buttonText, string command)
    {
        return new HorizontalStackLayout
            {
                Spacing = 5,
                Children =
                {
                    new Button { Text = buttonText }.BindCommand(command).Bind(
                        VisualElement.IsEnabledProperty,
                        path: $"{command}.IsRunning",
                        converter: new InvertedBoolConverter()),
                    new ActivityIndicator()
                        .Bind(ActivityIndicator.IsRunningProperty,
                            path: $"{command}.IsRunning")
                        .Bind(IsVisibleProperty, path: $"{command}.IsRunning")
                }
            }
            .Start();
    }

    private MapControl CreateMapControl()
    {
        // Initialize the mapView.
        var mapView = new MapControl();
        // OneWay means the control shows whatever Map the view model exposes and never writes a
        // map back.
        mapView.Bind(MapControl.MapProperty, path: "Map", mode: BindingMode.OneWay);
        return mapView;
    }

    private void ToggleMapDarkModeFilter(AppTheme appTheme = AppTheme.Light)
    {
        // Posting to the main thread keeps the visibility change on the UI thread whatever thread
        // raised the theme event. Only Dark shows the filter, while Light and Unspecified hide it.
        MainThread.BeginInvokeOnMainThread(() => mapDarkModeFilter.IsVisible = appTheme == AppTheme.Dark );
    }

    private void Current_RequestedThemeChanged(object? sender, AppThemeChangedEventArgs e)
    {
        ToggleMapDarkModeFilter(e.RequestedTheme);
    }
}
