/*
 * Builds a read-only popup for a wildlife record: seven caption and value label pairs in a
 * scrolling stack, plus an Edit button bound to EditCommand. Each value label binds to the Value
 * member of a view model property. The action, type and direction-of-travel enums go through
 * converters built from their GetDescription methods, while species, description, date and time
 * bind without a converter. The content is built by static methods, so it does not depend on any
 * instance field.
 */
using CommunityToolkit.Maui.Markup;

using Microsoft.Maui.Controls;

using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulModels.Enums;
using ViewModels = WatchfulAppMaui.ViewModels;

namespace WatchfulAppMaui.CustomContentView.MapPopups.Wildlife;

public class WildlifeViewPopup : MapPopup
{
    readonly ViewModels.MapPopups.SelectedWildlifeViewModel viewModel;
    /// <summary>
    /// Building the content first and storing viewModel afterwards works here because the builders
    /// are static and never read the field.
    /// </summary>
    public WildlifeViewPopup(ViewModels.MapPopups.SelectedWildlifeViewModel viewModel) : base(viewModel)
    {
        ContentView mainContentView = CreateMainContentView();
        Button editButton = new Button() { Text = "Edit" }
                        .BindCommand("EditCommand");

        Content = CreateMapPopupLayout(mainContentView, editButton);

        this.viewModel = viewModel;
    }

    static ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateWildlifeViewPopupContent()
        };
    }

    /// <summary>
    /// The styles are looked up on each call, and each enum row gets its own converter wrapping
    /// that enum's GetDescription method.
    /// </summary>
    static View CreateWildlifeViewPopupContent()
    {
        var smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");

        var actionFormConverter = new BindingEnumToStringConverter<WildlifeAction>(WildlifeActionExtensions.GetDescription);

        var layout = new VerticalStackLayout { Spacing = 15 }
            .FillVertical();
        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Action", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedWildlifeAction), actionFormConverter));

        var typeFormConverter = new BindingEnumToStringConverter<WildlifeType>(WildlifeTypeExtensions.GetDescription);
        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Type", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedWildlifeType), typeFormConverter));

        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Species", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedSpecies)));

        var directionOfTravelConverter = new BindingEnumToStringConverter<CardinalDirection>(CardinalDirectionExtensions.GetDescription);
        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Direction of Travel", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedDirectionOfTravel), directionOfTravelConverter));

        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Description", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.Description)));

        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Date", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedDate)));

        layout.Add(CreateFormControlLayout(smBoldLabelStyle, smLabelStyle, "Time", nameof(ViewModels.MapPopups.SelectedWildlifeViewModel.SelectedTime)));

        // The ScrollView lets the seven rows scroll when they are taller than the popup.
        return new ScrollView
        {
            Content = layout,
        };
    }

    /// <summary>
    /// The value label binds to "{property}.Value"; for example, "SelectedSpecies" becomes the path
    /// "SelectedSpecies.Value". When converter is null, the bound value goes to Text unconverted.
    /// </summary>
    static FormControlLayout CreateFormControlLayout(Style keyStyle, Style valueStyle, string label, string property, IValueConverter converter = null)
    {
        string value = "Value";

        var labelForm = new Label() { Text = label, Style = keyStyle };

        var labelValue = new Label { Style = valueStyle }
            .Bind(Label.TextProperty, $"{property}.{value}", converter: converter);

        return new FormControlLayout(labelForm, labelValue);
    }
}
