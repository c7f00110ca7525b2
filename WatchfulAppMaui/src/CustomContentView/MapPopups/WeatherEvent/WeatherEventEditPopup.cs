/*
 * Builds an edit form for a weather event: a scrolling stack of five enum pickers, each with an
 * error label, followed by a date picker and a time picker, plus Save and Delete buttons wired by
 * binding path to commands. Each picker's SelectedIndex is bound two ways to the BindableValue of
 * an item on the selected-weather-event view model. Every index change runs that view model's
 * ValidateCommand, and the row's error label appears while the item's IsValid is false. The
 * converters, styles and path fragments are instance fields built before the constructor body
 * runs, and every row builder shares them. All paths are strings resolved against the popup's
 * binding context, so a renamed view model member breaks a binding without a compile error.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;

using Microsoft.Maui.Controls;

using System.Collections.Generic;
using System.Globalization;

using WatchfulAppMaui.BindingConverters;
using static Microsoft.Maui.Controls.Button;
using WatchfulAppMaui.Helpers;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.WeatherEvent;
using ViewModels = WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulAppMaui.Validations;

public class WeatherEventEditPopup : MapPopup
{
    readonly ViewModels.SelectedWeatherEventViewModel viewModel;

    /// <summary>
    /// One converter instance of each kind serves every row that needs it; none of them is created
    /// per binding.
    /// </summary>
    BindingDateOnlyConverter dateOnlyConverter = new ();
    BindingTimeOnlyConverter timeOnlyConverter = new();
    FirstValidationErrorConverter firstValidationErrorConverter = new();
    BindingInverseBooleanConverter inverseBoolConverter = new();

    /// <summary>
    /// Styles are looked up by resource key once per popup, when the fields initialise, and then
    /// shared by every row.
    /// </summary>
    Style smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
    Style smErrorLabelStyle = ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
    Style smPickerStyle = ApplicationWrapper.TryGetStyle("smValidatablePickerStyle");
    Style smDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
    Style smTimePickerStyle = ApplicationWrapper.TryGetStyle("smTimePickerStyle");

    /// <summary>
    /// nameof turns each member name into a binding path segment. The WindStrength type argument
    /// only lets nameof name the member, so the same segment is used for every enum item and for
    /// the date and time values.
    /// </summary>
    string value = nameof(ValidatableEnumPickerItem<WindStrength>.Value);
    string bindableValue = nameof(ValidatableEnumPickerItem<WindStrength>.BindableValue);
    string isValidString = nameof(IValidity.IsValid);
    string errorString = nameof(IValidity.Errors);

    public WeatherEventEditPopup(ViewModels.SelectedWeatherEventViewModel viewModel) : base(viewModel)
    {
        // This must happen before the content is built, because CreateListOfPickerBehaviors reads
        // viewModel.ValidateCommand. If the order were swapped, that read would find a null field
        // and throw.
        this.viewModel = viewModel;

        ContentView mainContentView = CreateMainContentView();
        Button saveButton = new Button() { Text = "Save" }
                        .BindCommand("SaveCommand");

        // The button is shown only while the binding context's IsDeleteButtonVisible is true.
        Button deleteButton = new Button() { Text = "Delete" }
            .Bind(VisualElement.IsVisibleProperty, "IsDeleteButtonVisible")
                        .BindCommand("DeleteCommand");

        // The delete button is passed by name to mapPopupActionButton4, so any optional button
        // parameters before it keep their defaults.
        Content = CreateMapPopupLayout(mainContentView, saveButton, mapPopupActionButton4: deleteButton);
    }

    ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateWeatherEventEditContent()
        };
    }

    /// <summary>
    /// Rows appear in the order of these Add calls, and the ScrollView lets the full form scroll
    /// when it is taller than the popup.
    /// </summary>
    View CreateWeatherEventEditContent()
    {
        ScrollView scrollView = new ();
        var stackLayout = new VerticalStackLayout { Spacing = 15 };
        stackLayout.Add(CreateWindStrengthFormControlLayout());
        stackLayout.Add(CreateWindDirectionFormControlLayout());
        stackLayout.Add(CreateSeaStateFormControlLayout());
        stackLayout.Add(CreateSeaSwellFormControlLayout());
        stackLayout.Add(CreateSeaVisibilityFormControlLayout());
        stackLayout.Add(CreateDateFormControlLayout());
        stackLayout.Add(CreateTimeFormControlLayout());
        scrollView.Content = stackLayout
            .Paddings(top: 0, right: 10);

        return scrollView;
    }

    FormControlLayout CreateWindStrengthFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
        .Text("Wind Strength:");

        // SelectedIndex is bound two ways to BindableValue, so that value is a position in
        // ItemsSource. The order of the description list must match what BindableValue holds.
        var picker = new InvalidOptionPicker<WindStrength>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = WindStrengthExtensions.GetDescriptionList(),
        }.Behaviors(CreateListOfPickerBehaviors($"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindStrength)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindStrength)}.{bindableValue}", mode: BindingMode.TwoWay);

        // The inverse converter shows this label only while IsValid is false. The Errors
        // collection goes through firstValidationErrorConverter to become the label text.
        var errorSection = new Label { Style = smErrorLabelStyle }
        .Bind(VisualElement.IsVisibleProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindStrength)}.{isValidString}", converter: inverseBoolConverter)
        .Bind(Label.TextProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindStrength)}.{errorString}", converter: firstValidationErrorConverter);

        return new FormControlLayout(label, picker, errorSection);
    }

    /// <summary>
    /// Unlike the other pickers, this one passes a one-item list holding CardinalDirection.None to
    /// GetDescriptionList. Because SelectedIndex is a position in the list that comes back,
    /// BindableValue has to count positions in that same list.
    /// </summary>
    FormControlLayout CreateWindDirectionFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                        .Text("Wind Direction:");

        var picker = new InvalidOptionPicker<CardinalDirection>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = CardinalDirectionExtensions.GetDescriptionList(new List<CardinalDirection> { CardinalDirection.None }),
        }.Behaviors(CreateListOfPickerBehaviors($"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindDirection)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindDirection)}.{bindableValue}", mode: BindingMode.TwoWay);

        // Same pattern as the other rows: visible while SelectedWindDirection.IsValid is false,
        // with text taken from its Errors.
        var errorSection = new Label { Style = smErrorLabelStyle }
            .Bind(VisualElement.IsVisibleProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindDirection)}.{isValidString}", converter: inverseBoolConverter)
                    .Bind(Label.TextProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedWindDirection)}.{errorString}", converter: firstValidationErrorConverter);

        return new FormControlLayout(label, picker, errorSection);
    }

    FormControlLayout CreateSeaStateFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                        .Text("Sea State:");

        // Sea state uses the no-argument description list, so its indexes follow that list's full
        // order.
        var picker = new InvalidOptionPicker<SeaState>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = SeaStateExtensions.GetDescriptionList(),
        }.Behaviors(CreateListOfPickerBehaviors($"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaState)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaState)}.{bindableValue}", mode: BindingMode.TwoWay);

        var errorSection = new Label { Style = smErrorLabelStyle }
            .Bind(VisualElement.IsVisibleProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaState)}.{isValidString}", converter: inverseBoolConverter)
                    .Bind(Label.TextProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaState)}.{errorString}", converter: firstValidationErrorConverter);

        return new FormControlLayout(label, picker, errorSection);
    }

    FormControlLayout CreateSeaSwellFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                        .Text("Sea Swell:");

        // Sea swell follows the same index-to-BindableValue contract as the other enum pickers.
        var picker = new InvalidOptionPicker<SeaSwell>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = SeaSwellExtensions.GetDescriptionList(),
        }.Behaviors(CreateListOfPickerBehaviors($"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaSwell)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaSwell)}.{bindableValue}", mode: BindingMode.TwoWay);

        var errorSection = new Label { Style = smErrorLabelStyle }
            .Bind(VisualElement.IsVisibleProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaSwell)}.{isValidString}", converter: inverseBoolConverter)
                    .Bind(Label.TextProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaSwell)}.{errorString}", converter: firstValidationErrorConverter);

        return new FormControlLayout(label, picker, errorSection);
    }

    FormControlLayout CreateSeaVisibilityFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                        .Text("Sea Visibility:");

        // Sea visibility also fires ValidateCommand on each index change through the shared
        // behavior factory.
        var picker = new InvalidOptionPicker<SeaVisibility>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = SeaVisibilityExtensions.GetDescriptionList(),
        }.Behaviors(CreateListOfPickerBehaviors($"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaVisibility)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaVisibility)}.{bindableValue}", mode: BindingMode.TwoWay);

        var errorSection = new Label { Style = smErrorLabelStyle }
            .Bind(VisualElement.IsVisibleProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaVisibility)}.{isValidString}", converter: inverseBoolConverter)
                    .Bind(Label.TextProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedSeaVisibility)}.{errorString}", converter: firstValidationErrorConverter);

        return new FormControlLayout(label, picker, errorSection);
    }

    FormControlLayout CreateDateFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                            .Text("Date:");

        // MaximumDate is bound to CurrentDay, so no day after it can be picked. The display format
        // follows the current culture; for en-US, ShortDatePattern is "M/d/yyyy".
        // dateOnlyConverter sits between SelectedDate.Value and the picker's DateTime Date.
        var picker = new DatePicker { Style = smDatePickerStyle, Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern }
                            .Bind(DatePicker.MaximumDateProperty, nameof(ViewModels.SelectedWeatherEventViewModel.CurrentDay))
                            .Bind(DatePicker.DateProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedDate)}.{value}", converter: dateOnlyConverter);

        // Date and time rows pass no error label, so they show no validation text.
        return new FormControlLayout(label, picker);
    }

    FormControlLayout CreateTimeFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                            .Text("Time:");

        // The time has no bound limit. timeOnlyConverter sits between SelectedTime.Value and the
        // picker's TimeSpan Time, shown in the culture's ShortTimePattern.
        var picker = new TimePicker { Style = smTimePickerStyle, Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern }
                            .Bind(TimePicker.TimeProperty, $"{nameof(ViewModels.SelectedWeatherEventViewModel.SelectedTime)}.{value}", converter: timeOnlyConverter);

        return new FormControlLayout(label, picker);
    }

    /// <summary>
    /// Each call returns a new one-element array with its own behavior instance, so no behavior is
    /// shared between pickers. The behavior runs viewModel.ValidateCommand whenever
    /// SelectedIndexChanged fires, including when the two-way binding sets the index from the view
    /// model.
    /// </summary>
    Behavior[] CreateListOfPickerBehaviors(string bindingPath)
    {
        return new Behavior[] { new EventToCommandBehavior()
        {
            // This string must match the name of an event on Picker for the behavior to attach.
            EventName = "SelectedIndexChanged",
            Command = viewModel.ValidateCommand,
        } };
    }
}
