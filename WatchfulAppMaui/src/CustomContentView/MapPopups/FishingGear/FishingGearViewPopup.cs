/*
 * Builds the read-only popup for a selected fishing gear. It shows labelled rows for gear type,
 * vessel name, description, date and time, each bound to the member's ".Value" sub-path, plus an
 * Edit button bound to EditCommand. The builder methods are static because they take property
 * names as literal strings instead of reading the view model.
 */
using CommunityToolkit.Maui.Markup;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.FishingGear;

public class FishingGearViewPopup : MapPopup
{
    public FishingGearViewPopup(SelectedFishingGearViewModel viewModel) : base(viewModel)
    {
        var mainContentView = CreateMainContentView();
        var editButton = new Button { Text ="Edit"}.BindCommand(nameof(viewModel.EditCommand));

        Content = CreateMapPopupLayout(mainContentView, editButton);
    }

    #region Create Content View
    private static ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateFishingGearViewPopupContent()
        };
    }

    private static View CreateFishingGearViewPopupContent()
    {
        var keyStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var valueStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");
        // The gear type is shown as its description text through GetDescription; the other rows
        // pass no converter.
        var convert = new BindingEnumToStringConverter<FishingGearType>(FishingGearTypeExtensions.GetDescription);

        var verticalStack = new VerticalStackLayout { Spacing = 15 }.FillVertical();
        // Property names here are plain strings, so the compiler won't catch a renamed view-model
        // member the way nameof does in the edit popup.
        verticalStack.Children.Add(CreateFormControlLayout(keyStyle, valueStyle, "Gear Type", "SelectedFishingGearType", convert));
        verticalStack.Children.Add(CreateFormControlLayout(keyStyle, valueStyle, "Vessel's Name", "VesselName"));
        verticalStack.Children.Add(CreateFormControlLayout(keyStyle, valueStyle, "Description", "Description"));
        verticalStack.Children.Add(CreateFormControlLayout(keyStyle, valueStyle, "Date", "SelectedDate"));
        verticalStack.Children.Add(CreateFormControlLayout(keyStyle, valueStyle, "Time", "SelectedTime"));

        return new ScrollView
        {
            Content = verticalStack
        };
    }

    /// <summary>
    /// Each row pairs a key label with fixed text and a value label bound to "{property}.Value",
    /// e.g. "VesselName" becomes "VesselName.Value".
    /// </summary>
    private static FormControlLayout CreateFormControlLayout(Style keyStyle, Style valueStyle, string label, string property, IValueConverter? converter = null)
    {
        const string value = "Value";

        var keyLabel = new Label { Text = label, Style = keyStyle };
        var valueLabel = new Label { Style = valueStyle }
                            .Bind(Label.TextProperty, $"{property}.{value}", converter: converter);

        return new FormControlLayout(keyLabel, valueLabel);
    }
    #endregion
}
