/*
 * Builds the reports screen in C# markup as three columns: radio buttons for report types, the
 * panels for each report, and a map preview. Every control binds by property-name strings to the
 * ReportsViewModel set as BindingContext. Which panel shows depends on which radio button is
 * checked. The map control is created first and shared with the view model and the MapRefresher. A
 * translucent black overlay dims the map while the app theme is dark.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using Mapsui.UI.Maui;
using System.Globalization;
using WatchfulAppMaui.ViewModels;
using WatchfulCore;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.Views;

public class ReportsPage : FooterPage
{
    private Button setDefaultExtentButton;
    /// <summary>
    /// Attached to setDefaultExtentButton in the constructor. This can only happen after Content is
    /// built, because that is when the button field gets its value.
    /// </summary>
    private string setDefaultExtentTooltip = "This changes the extent of both the map in the report as the startup extent in the main map.";
    /// <summary>
    /// Shares a grid cell with the map and is drawn over it. It is 15% opaque black, and
    /// InputTransparent lets taps and gestures reach the map underneath.
    /// </summary>
    private Border mapDarkModeFilter = new Border
    {
        BackgroundColor = Colors.Black,
        Opacity = 0.15,
        InputTransparent = true
    };

    public ReportsPage(
        ReportsViewModel reportsViewModel,
        MapRefresher mapRefresher)
    {
        // Must be set before any layout is built. CreateDailyReportLayout casts BindingContext and
        // reads a command from it directly, so a null context would throw there.
        BindingContext = reportsViewModel;
        var mapControl = CreateMapControl();

        // The view model gets the same MapControl instance that is placed in the right-hand
        // column.
        reportsViewModel.MapControl = mapControl;

        // The middle column is Star and takes whatever width the two Auto side columns leave.
        Content = new Grid
        {
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)

            },
            Children =
            {
                CreateReportTypesStackLayout()
                    .Column(0)
                    .Padding(5)
                    .Margin(5),

                CreateMainContentStackLayout()
                    .Column(1)
                    .Padding(5)
                    .Margin(5),

                CreateMapStackLayout(mapControl)
                    .Column(2)
                    .Padding(5)
                    .Margin(5)
            }
        };

        // The refresher works on the same map instance. On the next line,
        // DailyProgressReportDateTimeChanged is called once by hand for the starting date, because
        // the EventToCommandBehavior only reacts to later DateSelected events.
        mapRefresher.Initialize(mapControl);

        ((ReportsViewModel)BindingContext).DailyProgressReportDateTimeChanged();

        // setDefaultExtentButton was filled by Assign(out ...) inside CreateMapStackLayout, so
        // this call has to follow building Content.
        ToolTipProperties.SetText(setDefaultExtentButton, setDefaultExtentTooltip);

        // If Application.Current is null, no theme handler is attached and the overlay keeps its
        // default visibility.
        if (Application.Current != null)
        {
            Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
            // Applies the current theme at startup. Any UserAppTheme other than Dark, including
            // Unspecified, hides the overlay.
            ToggleMapDarkModeFilter(Application.Current.UserAppTheme);
        }
    }

    private VerticalStackLayout CreateReportTypesStackLayout()
    {
        var layout = new VerticalStackLayout
        {
            Spacing = 5,
        };

        foreach (var radioButton in CreateReportTypesRadioButtons())
        {
            layout.Children.Add(radioButton);
        }

        return layout;
    }

    private List<RadioButton> CreateReportTypesRadioButtons()
    {
        var radioButtons = new List<RadioButton>();

        // Creates one radio button for each enum value, in the order Enum.GetValues returns them.
        // The shared GroupName makes them mutually exclusive.
        foreach (ReportTypes reportType in Enum.GetValues(typeof(ReportTypes)))
        {
            // The binding path is built from the enum member's name. For example, a member named
            // DailyProgressReport binds to "IsDailyProgressReportSelected", the same property that
            // shows the daily panel. If a member is renamed, the path no longer matches a view
            // model property and the binding fails without an exception.
            var radioButton = new RadioButton
            {
                GroupName = "ReportTypes",
                Content = reportType.GetDescription()
            }.Bind(
                RadioButton.IsCheckedProperty,
                "Is" + Enum.GetName(typeof(ReportTypes), reportType) + "Selected",
                BindingMode.TwoWay);

            radioButtons.Add(radioButton);
        }

        return radioButtons;
    }

    /// <summary>
    /// The "Include map image" checkbox sets IsMapVisible. That property also hides the map control
    /// and the wrapper around the extent button, so the button only shows when both IsMapVisible
    /// and IsExtentButtonVisible are true.
    /// </summary>
    private VerticalStackLayout CreateMapStackLayout(MapControl mapControl)
    {
        var layout = new VerticalStackLayout();

        layout.Add(new HorizontalStackLayout
        {
            HeightRequest = 40,
            Margin = 4,
            Children =
            {
                new Label
                {
                    Text = "Include map image:"
                }.CenterVertical(),
                new CheckBox().CenterVertical()
                    .Bind(CheckBox.IsCheckedProperty, "IsMapVisible"),
                new HorizontalStackLayout
                {
                    Children = {
                        new Button
                        {
                            Text = "Set default extent",
                            IsVisible = false
                        }.Bind(VisualElement.IsVisibleProperty, "IsExtentButtonVisible")
                        .BindCommand("SetCurrentExtentAsDefaultExtentCommand")
                        .Assign(out setDefaultExtentButton)
                    }
                }.Bind(VisualElement.IsVisibleProperty, "IsMapVisible")
            }
        });

        // The grid has no row or column definitions, so the map and the overlay sit in the same
        // cell. The overlay is added second and is therefore drawn on top.
        layout.Children.Add(new Grid
        {
            Children = 
            {
                new ContentView
                {
                    BackgroundColor = Colors.Azure,
                    WidthRequest = 400,
                    HeightRequest = 297,
                    Content = mapControl,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                }.Row(0).Column(0),
                mapDarkModeFilter.Row(0).Column(0)
            }
        });

        return layout;
    }

    private MapControl CreateMapControl()
    {
        // Binds one way: the map comes from ReportMap on the view model. Visibility follows the
        // same IsMapVisible flag as the checkbox.
        var mapControl = new MapControl()
                .Bind(MapControl.MapProperty, "ReportMap", BindingMode.OneWay)
                .Bind(IsVisibleProperty, "IsMapVisible");

        return mapControl;
    }

    private VerticalStackLayout CreateMainContentStackLayout()
    {
        var layout = new VerticalStackLayout
        {
            Spacing = 5
        };

        // All three panels are always present. Each binds its own IsVisible to its selection flag,
        // so only the checked report type's panel is shown.
        layout.Children.Add(CreateDailyReportLayout());
        layout.Children.Add(CreateFishingGearReportLayout());
        layout.Children.Add(CreateHseReportLayout());

        return layout;
    }

    private VerticalStackLayout CreateDailyReportLayout()
    {
        // Define Commands
        var savePdfReportCommand = "SaveDailyProgressReportCommand";
        // Each command name is used twice: in BindCommand, and as the prefix of the
        // "<name>.IsRunning" path. For example, while SaveDailyProgressReportCommand.IsRunning is
        // true, InvertedBoolConverter turns it to false and disables Save, and the spinner runs
        // and is visible.
        var saveXmlReportCommand = "SaveDailyXMLProgressReportCommand";
        var emailReportCommand = "EmailDailyProgressReportCommand";

        var layout = new VerticalStackLayout
        {
            Spacing = 5
        };

        layout.Add(new Label
        {
            Text = "Daily Progress Report",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        });

        layout.Add(new Label
        {
            Text = "Select a Date"
        });

        // MaximumDate bound to CurrentDay blocks future dates. The behavior's command is read
        // directly from the view model instance, not through a binding path.
        layout.Add(new DatePicker
        {
            Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
        }
        .Bind(DatePicker.MaximumDateProperty, "CurrentDay", BindingMode.OneWay)
        .Bind(DatePicker.DateProperty, "DailyReportDate", BindingMode.TwoWay)
        .Behaviors(new EventToCommandBehavior
        {
            EventName = "DateSelected",
            Command = ((ReportsViewModel)BindingContext).DailyProgressReportDateTimeChangedCommand
        }));

        // The Save, Save XML and Send Email buttons each track only their own command's IsRunning,
        // so one can run while the others stay enabled.
        layout.Add(new Button
        {
            Text = "Save"
        }.Bind(IsEnabledProperty, savePdfReportCommand + ".IsRunning", converter: new InvertedBoolConverter())
        .BindCommand(savePdfReportCommand));

        layout.Add(new ActivityIndicator()
            .Bind(ActivityIndicator.IsRunningProperty, savePdfReportCommand + ".IsRunning")
            .Bind(ActivityIndicator.IsVisibleProperty, savePdfReportCommand + ".IsRunning"));

        layout.Add(new Button
        {
            Text = "Save XML"
        }.Bind(IsEnabledProperty, saveXmlReportCommand + ".IsRunning", converter: new InvertedBoolConverter())
        .BindCommand(saveXmlReportCommand));

        layout.Add(new ActivityIndicator()
            .Bind(ActivityIndicator.IsRunningProperty, saveXmlReportCommand + ".IsRunning")
            .Bind(ActivityIndicator.IsVisibleProperty, saveXmlReportCommand + ".IsRunning"));

        layout.Add(new Button
        {
            Text = "Send Email"
        }.Bind(IsEnabledProperty, emailReportCommand + ".IsRunning", converter: new InvertedBoolConverter())
        .BindCommand(emailReportCommand));

        layout.Add(new ActivityIndicator()
           .Bind(ActivityIndicator.IsRunningProperty, emailReportCommand + ".IsRunning")
           .Bind(ActivityIndicator.IsVisibleProperty, emailReportCommand + ".IsRunning"));

        return layout.Bind(IsVisibleProperty, "IsDailyProgressReportSelected");
    }

    private VerticalStackLayout CreateFishingGearReportLayout()
    {
        // Define Commands
        var savePdfReportCommand = "SaveFishingGearReportCommand";
        var emailReportCommand = "EmailFishingGearReportCommand";

        var layout = new VerticalStackLayout
        {
            Spacing = 5
        };

        layout.Add(new Label
        {
            Text = "Fishing Gear Report",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        });

        layout.Add(new Label
        {
            Text = "Select a Start Date"
        });

        // The start picker's maximum is the end date, and the end picker below is bounded by the
        // start date and CurrentDay. Together they keep start ≤ end ≤ current day.
        layout.Add(new DatePicker
        {
            Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
        }
        .Bind(DatePicker.DateProperty, "FishingGearReportStartDate", BindingMode.TwoWay)
        .Bind(DatePicker.MaximumDateProperty, "FishingGearReportEndDate", BindingMode.OneWay));

        layout.Add(new Label
        {
            Text = "Select an End Date"
        });

        layout.Add(new DatePicker
        {
            Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
        }
        .Bind(DatePicker.DateProperty, "FishingGearReportEndDate", BindingMode.TwoWay)
        .Bind(DatePicker.MinimumDateProperty, "FishingGearReportStartDate", BindingMode.OneWay)
        .Bind(DatePicker.MaximumDateProperty, "CurrentDay", BindingMode.OneWay));

        layout.Add(new Label
        {
            Text = "Include Removed Fishing Gear?",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        });

        // The initial false is replaced by the view model's IncludeRemovedFishingGear value once
        // the two-way binding applies.
        layout.Add(new CheckBox
        {
            IsChecked = false
        }.Bind(CheckBox.IsCheckedProperty, "IncludeRemovedFishingGear", BindingMode.TwoWay));

        layout.Add(new Button
        {
            Text = "Save"
        }.Bind(IsEnabledProperty, savePdfReportCommand + ".IsRunning", converter: new InvertedBoolConverter())
        .BindCommand(savePdfReportCommand));

        layout.Add(new ActivityIndicator()
            .Bind(ActivityIndicator.IsRunningProperty, savePdfReportCommand + ".IsRunning")
            .Bind(ActivityIndicator.IsVisibleProperty, savePdfReportCommand + ".IsRunning"));

        layout.Add(new Button
        {
            Text = "Send Email"
        }.Bind(IsEnabledProperty, emailReportCommand + ".IsRunning", converter: new InvertedBoolConverter())
        .BindCommand(emailReportCommand));

        layout.Add(new ActivityIndicator()
           .Bind(ActivityIndicator.IsRunningProperty, emailReportCommand + ".IsRunning")
           .Bind(ActivityIndicator.IsVisibleProperty, emailReportCommand + ".IsRunning"));

        return layout.Bind(IsVisibleProperty, "IsFishingGearReportSelected");
    }

    private VerticalStackLayout CreateHseReportLayout()
    {
        var layout = new VerticalStackLayout
        {
            Spacing = 5
        };

        layout.Add(new Label
        {
            Text = "Health and Safety Report",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        });

        layout.Add(new Label
        {
            Text = "Not implemented yet."
        });

        // Shown when the HSE radio button is checked. The panel contains only headings, with no
        // commands.
        return layout.Bind(IsVisibleProperty, "IsHSEReportSelected");
    }

    /// <summary>
    /// Posts the change to the main thread, so the overlay is updated there whichever thread calls
    /// this. With the default Light argument, the overlay is hidden.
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
        // Passes the newly requested theme from the application event to the overlay toggle.
        ToggleMapDarkModeFilter(e.RequestedTheme);
    }
}
