/*
 * Builds a read-only view of a health, safety and environment event inside the shared map popup
 * frame, with one Edit button bound to EditCommand. The layout is built by static helpers, so it
 * never reads the stored view model. Each of the four rows pairs a bold caption with a label bound
 * to the Value member of a view model property. Only the event type goes through a converter,
 * which turns the enum into its description text.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.CustomContentView.MapPopups.HealthSafetyEnvironmentEvent;

public class HealthSafetyEnvironmentEventViewPopup : MapPopup {

    #region Fields/Attributes
    private readonly SelectedHealthSafetyEnvironmentEventViewModel viewModel;

    #endregion

    #region Constructors
    public HealthSafetyEnvironmentEventViewPopup(SelectedHealthSafetyEnvironmentEventViewModel viewModel) : base(viewModel) {

        //This will be the view model source
        this.viewModel = viewModel;

        var contentView = CreateMainContentView();

        List<Button> btnList = new List<Button>() {
            new Button()
            .Text("Edit")
            .BindCommand("EditCommand"),
        };

        Content = CreateMapPopupLayout(contentView, btnList[0]);
    }
    #endregion

    #region General Methods
    static ContentView CreateMainContentView() {
        return new ContentView {
            Content = CreateWeatherEventPopupContent(),
        };
    }

    /// <summary>
    /// Styles are looked up again each time this runs. The type converter is built with
    /// GetDescription, so the type row shows the description text rather than the enum name.
    /// </summary>
    static View CreateWeatherEventPopupContent() {

        var smBoldLabel = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var smValueString = ApplicationWrapper.TryGetStyle("smLabelStyle");

        BindingEnumToStringConverter<WatchfulModels.Enums.HealthSafetyEnvironmentType> typeConverter = new BindingEnumToStringConverter<WatchfulModels.Enums.HealthSafetyEnvironmentType>(WatchfulModels.Enums.HealthSafetyEnvironmentTypeExtensions.GetDescription);

        VerticalStackLayout formControlsLayout = new VerticalStackLayout {
            Spacing = 15,
        }.FillVertical();

        formControlsLayout.Children.Add(CreateFormControlLayout(smBoldLabel, smValueString, "H.S.E. Event Type", "SelectedHealthSafetyEnvironmentType", typeConverter));
        formControlsLayout.Children.Add(CreateFormControlLayout(smBoldLabel, smValueString, "Description", "Description"));
        formControlsLayout.Children.Add(CreateFormControlLayout(smBoldLabel, smValueString, "Date", "SelectedDate"));
        formControlsLayout.Children.Add(CreateFormControlLayout(smBoldLabel, smValueString, "Time", "SelectedTime"));

        return new ScrollView { Content = formControlsLayout };
    }

    /// <summary>
    /// The value label binds to property plus ".Value", e.g. "SelectedDate" becomes
    /// "SelectedDate.Value". With no converter, the text is the bound value's default string form.
    /// </summary>
    static FormControlLayout CreateFormControlLayout(
        Style keyStyle, 
        Style valueStyle,
        string label, 
        string property,
        IValueConverter? converter = null
    ) {
        var valueProp = "Value";
        return new FormControlLayout(
            new Label {
                Text = label,
                Style = keyStyle
            },
            new Label { 
                Style = valueStyle
            }
            .Bind(Microsoft.Maui.Controls.Label.TextProperty, $"{property}.{valueProp}", converter:converter),
            spacing: 5
        );
    }
    #endregion
}
