/*
 * Builds a read-only popup with the details of a logged vessel, with an Edit button bound to
 * EditCommand inside the shared map popup frame. Static helpers stack one row per field in a
 * scroll view. Each row pairs a caption with a label bound to the Value member of the matching
 * view model property. The three enum fields pass through converters that show each enum's
 * description text. The other fields show the bound value's default string form, with no units or
 * formatting added.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulModels.Enums;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.CustomContentView.MapPopups.LoggedVessel;
public class LoggedVesselViewPopup : MapPopup {
    private readonly SelectedLoggedVesselViewModel viewModel;

    /// <summary>
    /// The view model is stored after the content is built. This works only because the static
    /// builders never read the field, so any builder that starts using viewModel must move after
    /// the assignment.
    /// </summary>
    public LoggedVesselViewPopup(SelectedLoggedVesselViewModel viewModel) : base(viewModel) {

        var contentView = CreateMainContentView();

        List<Button> btnList = new List<Button>() {
            new Button()
            .Text("Edit")
            .BindCommand("EditCommand"),
        };

        Content = CreateMapPopupLayout(contentView, btnList[0]);

        //This will be the view model source
        this.viewModel = viewModel;
    }

    static ContentView CreateMainContentView() {
        return new ContentView {
            Content = CreatePopupContent(),
        };
    }

    /// <summary>
    /// Rows appear top to bottom in the order they are added, so moving a block here moves that
    /// field on screen.
    /// </summary>
    static View CreatePopupContent() {
        var smBoldLabel = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        var smValueString = ApplicationWrapper.TryGetStyle("smLabelStyle");

        // Each converter takes its enum's GetDescription, so target method, vessel type and threat
        // rating show description text instead of the enum member name.
        BindingEnumToStringConverter<TypeOfVessel> typeofVesselConverter = new BindingEnumToStringConverter<TypeOfVessel>(TypeOfVesselExtensions.GetDescription);
        BindingEnumToStringConverter<TargetMethod> targetMethodConverter = new BindingEnumToStringConverter<TargetMethod>(TargetMethodExtensions.GetDescription);
        BindingEnumToStringConverter<ThreatRating> threatRatingConverter = new BindingEnumToStringConverter<ThreatRating>(ThreatRatingExtensions.GetDescription);

        var scrollViewTextLayout = new VerticalStackLayout {
            Spacing = 15,
        }.FillVertical();

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Target Method",
                "SelectedTargetMethod",
                targetMethodConverter
            )
        );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Vessel's MMSI",
                "MMSI"
            )
        );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Vessel's Name",
                "VesselName"
            )
        );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Description",
                "Description"
            )
        );

        // The course, speed, distance, bearing, CPA and TCPA rows have no converter, so their
        // numbers show as plain default strings without units.
        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Target Course Over Ground",
               "TargetCourseOverGround"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Target Speed Over Ground",
               "TargetSpeedOverGround"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Own Course Over Ground",
               "OwnCourseOverGround"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Own Speed Over Ground",
               "OwnSpeedOverGround"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Distance to Asset",
               "DistanceToAsset"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "Bearing to Asset",
               "BearingToAsset"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "CPA to Asset",
               "CpaToAsset"
           )
       );

        scrollViewTextLayout.Children.Add(
           CreateFormControlLayout(
               smBoldLabel,
               smValueString,
               "TCPA to Asset",
               "TcpaToAsset"
           )
       );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Type of Vessel",
                "SelectedTypeOfVessel",
                typeofVesselConverter
            )
        );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Threat Rating",
                "SelectedThreatRating",
                threatRatingConverter
            )
        );

        // Date and time also have no converter here, so they show the Value's default string form
        // rather than a culture-formatted picker value.
        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Date",
                "SelectedDate"
            )
        );

        scrollViewTextLayout.Children.Add(
            CreateFormControlLayout(
                smBoldLabel,
                smValueString,
                "Time",
                "SelectedTime"
            )
        );

        return new ScrollView { Content = scrollViewTextLayout };
    }

    /// <summary>
    /// Concatenates property and ".Value" to form the path, e.g. "MMSI" becomes "MMSI.Value". A
    /// null converter leaves the binding's default text conversion in place.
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
            .Bind(Microsoft.Maui.Controls.Label.TextProperty, $"{property}.{valueProp}", converter: converter),
            spacing: 5
        );
    }
}
