/*
 * Builds the popup shown for a selected vessel: the constructor binds the popup's Mmsi to the view
 * model and creates two buttons wired to the view model's log and open-in-marine-traffic commands.
 * It then hands those buttons and a scrollable body to the base class's layout builder. The body
 * is a stack of caption/value rows, each value label bound by property name to the view model.
 */
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulAppMaui.CustomContentView.MapPopups.Vessels;

/// <summary>
/// Popup for when the user clicks a vessel event pin
/// </summary>
public class VesselViewPopup : MapPopup
{
    /// <summary>
    /// One-way bindable int that carries the selected vessel's MMSI on the popup itself, so it can
    /// be read or bound from outside the view model.
    /// </summary>
    public static readonly BindableProperty MmsiProperty =
        BindableProperty.Create(nameof(Mmsi), typeof(int), typeof(VesselViewPopup), null, BindingMode.OneWay);
    public int Mmsi
    {
        get => (int)GetValue(MmsiProperty);
        set => SetValue(MmsiProperty, value);
    }

    /// <summary>
    /// Every binding created here uses a path relative to the popup's binding context, so the view
    /// model passed to the base constructor must expose each named property and command.
    /// </summary>
    public VesselViewPopup(SelectedVesselViewModel viewModel, AppEventHub appEventHub) : base(viewModel)
    {
        // Create the log vessel button
        var addVesselToLoggedButton = new Button { Text = "Log Vessel" }.BindCommand(nameof(SelectedVesselViewModel.LogVesselCommand));
        var mainContentView = CreateMainContentView();
        // Uses the default one-way mode declared on MmsiProperty, so changes flow from the view
        // model to the popup only.
        this.Bind(MmsiProperty, nameof(SelectedVesselViewModel.Mmsi));
        // The leading spaces and line break roughly centre "Open in" above "Marine Traffic",
        // keeping the small-font caption at two lines.
        var openInMarineTraficButton = new Button { Text = "     Open in\nMarine Traffic", FontSize = 9}.BindCommand(nameof(SelectedVesselViewModel.OpenInMarineTraficCommand));

        // Create the popup layout and set the content

        Content = (View)CreateMapPopupLayout(mainContentView, addVesselToLoggedButton, null, null, openInMarineTraficButton);
    }

        private static ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateVesselViewPopupContent()
        };
    }

    /// <summary>
    /// Both styles are looked up by key once and shared by every row below.
    /// </summary>
    private static View CreateVesselViewPopupContent()
    {
        // Get styles
        var smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");

        // Create binding converters
        var customDateTimeConverter = new BindingDatetimeUtcToLocalConverter();

        // Create main content layout
        var mainContentLayout = new VerticalStackLayout { Spacing = 15 }.FillVertical();

        // Rows appear in the order they are added here.
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "MMSI", nameof(SelectedVesselViewModel.Mmsi)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Own Vessel CPA", nameof(SelectedVesselViewModel.Cpa)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Own Vessel TCPA", nameof(SelectedVesselViewModel.Tcpa)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Project Area CPA", nameof(SelectedVesselViewModel.ProjectAreaCpa)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Project Area TCPA", nameof(SelectedVesselViewModel.ProjectAreaTcpa)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Distance to active area", nameof(SelectedVesselViewModel.DistanceToActiveArea)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Bearing to active area", nameof(SelectedVesselViewModel.BearingToActiveArea)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Alarm State", nameof(SelectedVesselViewModel.AlarmState)));
        // Only this row passes a converter; every other row shows its bound value's default text.
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Date and Time", nameof(SelectedVesselViewModel.DateAndTime), customDateTimeConverter));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Course over Ground", nameof(SelectedVesselViewModel.CourseOverGround)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Speed over Ground", nameof(SelectedVesselViewModel.SpeedOverGround)));

        // Wrapping the eleven rows in a scroll view keeps them all reachable when they exceed the
        // popup's height.
        var scrollView = new ScrollView
        {
            Content = mainContentLayout
        };
        return scrollView;
    }

    /// <summary>
    /// The local names are swapped: valueLabel holds the fixed caption in keyStyle, while keyLabel
    /// shows the bound value in valueStyle. The path is the bare property name, so the value binds
    /// straight to that view model property.
    /// </summary>
    private static FormControlLayout CreateFormControlLayout(Style keyStyle, Style valueStyle, string label, string property, IValueConverter? converter = null)
    {
        var valueLabel = new Label
        {
            Text = label
        };
        valueLabel.Style = keyStyle;

        var keyLabel = new Label()
            .Bind(Label.TextProperty, $"{property}", converter: converter);
        keyLabel.Style = valueStyle;

        // Caption goes first and the bound value second.
        return new FormControlLayout(valueLabel, keyLabel);
    }
}
