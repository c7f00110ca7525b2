using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.WeatherEvent;

/// <summary>
/// Popup for when the user clicks a weather event event pin
/// </summary>
public class WeatherEventViewPopup : MapPopup
{
    public WeatherEventViewPopup(SelectedWeatherEventViewModel viewModel) : base(viewModel)
    {
        // Create content for the main content view
        var mainContentView = CreateMainContentView();

        // Create the edit button
        var editButton = new Button { Text = "Edit" }.BindCommand(nameof(SelectedWeatherEventViewModel.EditCommand));

        // Create the popup layout and set the content
        Content = CreateMapPopupLayout(mainContentView, editButton);
    }

    private static ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateWeatherEventPopupContent()
        };
    }

    private static View CreateWeatherEventPopupContent()
    {
        // Get styles
        var smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");

        // Create binding converters
        var windStrengthEnumConverter = new BindingEnumToStringConverter<WindStrength>(WindStrengthExtensions.GetDescription);
        var cardinalDirectionEnumConverter = new BindingEnumToStringConverter<CardinalDirection>(CardinalDirectionExtensions.GetDescription);
        var seaStateEnumConverter = new BindingEnumToStringConverter<SeaState>(SeaStateExtensions.GetDescription);
        var seaSwellEnumConverter = new BindingEnumToStringConverter<SeaSwell>(SeaSwellExtensions.GetDescription);
        var seaVisibilityEnumConverter = new BindingEnumToStringConverter<SeaVisibility>(SeaVisibilityExtensions.GetDescription);

        // Create main content layout
        var mainContentLayout = new VerticalStackLayout { Spacing = 15 }.FillVertical();

        // Rows appear top to bottom in the order they are added here.
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Wind Strength", nameof(SelectedWeatherEventViewModel.SelectedWindStrength), windStrengthEnumConverter));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Wind Direction", nameof(SelectedWeatherEventViewModel.SelectedWindDirection), cardinalDirectionEnumConverter));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Sea State", nameof(SelectedWeatherEventViewModel.SelectedSeaState), seaStateEnumConverter));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Sea Swell", nameof(SelectedWeatherEventViewModel.SelectedSeaSwell), seaSwellEnumConverter));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Sea Visibility", nameof(SelectedWeatherEventViewModel.SelectedSeaVisibility), seaVisibilityEnumConverter));

        // Date and time rows take no converter, so their Value shows in its default string form.
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Date", nameof(SelectedWeatherEventViewModel.SelectedDate)));
        mainContentLayout.Children.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Time", nameof(SelectedWeatherEventViewModel.SelectedTime)));

        // The rows sit in a scroll view so they stay reachable when they don't fit the popup
        // height.
        var scrollView = new ScrollView()
        {
            Content = mainContentLayout
        };
        return scrollView;
    }

    /// <summary>
    /// Builds one row: a caption label in keyStyle above a value label in valueStyle. With a
    /// converter the bound Value passes through it first; without one the label shows the value's
    /// default text.
    /// </summary>
    private static FormControlLayout CreateFormControlLayout(Style keyStyle, Style valueStyle, string label, string property, IValueConverter? converter = null)
    {
        // From given binding object, create a new binding context
        // Used to append a dot notation to the binding object for nested properties
        // This is needed as the source context is changed in the marker object and a new context as to be made
        var nestedProperty = "Value";
        var valueLabel = new Label
            {
                Text = label
            };
        valueLabel.Style = keyStyle;

        // For "SelectedSeaState" the path becomes "SelectedSeaState.Value", so every view model
        // property listed here must expose a Value member.
        var keyLabel = new Label()
            .Bind(Label.TextProperty, $"{property}.{nestedProperty}", converter: converter);
        keyLabel.Style = valueStyle;

        return new FormControlLayout(valueLabel, keyLabel);
    }
}
