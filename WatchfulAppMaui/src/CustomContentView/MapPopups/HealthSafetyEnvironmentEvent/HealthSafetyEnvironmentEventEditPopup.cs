/*
 * Builds the editable form for a health, safety and environment event, shown inside the shared map
 * popup frame with a Save button and a Delete button that only shows when the view model says so.
 * The constructor keeps the view model first, then builds four stacked form rows: type picker,
 * description editor, date and time. Each row binds by string path to a member of the view model
 * that holds the field's Value (or BindableValue), IsValid and Errors. Typing in the editor or
 * changing the picker runs the view model's ValidateCommand, and an error label under each of
 * those two rows shows only while that field is invalid.
 */
using CommunityToolkit.Maui.Markup;
using System;
using System.Collections.Generic;
using System.Globalization;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Behaviors;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.CustomContentView.MapPopups.HealthSafetyEnvironmentEvent;

public class HealthSafetyEnvironmentEventEditPopup : MapPopup {

    #region Fields/Attributes

    /// <summary>
    /// Must be assigned before any form row is built, because the behavior factories read its
    /// ValidateCommand while the rows are created.
    /// </summary>
    private readonly SelectedHealthSafetyEnvironmentEventViewModel viewModel;

    private BindingDateOnlyConverter dateOnlyConverter = new BindingDateOnlyConverter();
    private BindingTimeOnlyConverter timeOnlyConverter = new BindingTimeOnlyConverter();
    private BindingEnumConverter<WatchfulModels.Enums.HealthSafetyEnvironmentType> hseTypeConverter = new BindingEnumConverter<WatchfulModels.Enums.HealthSafetyEnvironmentType>();
    private FirstValidationErrorConverter firstValidationErrorConverter = new FirstValidationErrorConverter();

    private BindingInverseBooleanConverter inverseBoolConverter = new BindingInverseBooleanConverter();

    private Style smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
    private Style smPickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");
    private Style smDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
    private Style smTimePickerStyle = ApplicationWrapper.TryGetStyle("smTimePickerStyle");
    private Style smErrorLabelStyle = ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
    private Style smEditorStyle = ApplicationWrapper.TryGetStyle("smEditorStyle");

    /// <summary>
    /// Path segments joined onto a field name, e.g. "Description" plus isValidString gives
    /// "Description.IsValid"; changing one changes the binding of every row that uses it.
    /// </summary>
    private string valueString = "Value";
    private string bindableValue = "BindableValue";
    private string isValidString = "IsValid";
    private string errorString = "Errors";

    #endregion

    public HealthSafetyEnvironmentEventEditPopup(SelectedHealthSafetyEnvironmentEventViewModel viewModel) : base(viewModel) {

        //This will be the view model source
        this.viewModel = viewModel;

        // The form is built after viewModel is set, so the behaviors below get a real
        // ValidateCommand rather than one read from an unset field.
        var contentView = CreateMainContentView();

        // Both buttons bind by path name, so the command and visibility members are looked up by
        // string on the binding source and not checked at build time.
        List<Button> btnList = new List<Button>() {
            new Button()
            .Text("Save")
            .BindCommand("SaveCommand"),

            new Button()
            .Text("Delete")
            .Bind(VisualElement.IsVisibleProperty, "IsDeleteButtonVisible")
            .BindCommand("DeleteCommand"),
        };

        // Save fills the main button slot and Delete the fourth one.
        Content = CreateMapPopupLayout(contentView, btnList[0], mapPopupActionButton4: btnList[1]);

        
    }

    #region Form Methods

    private ContentView CreateMainContentView() {

        var mainContentView = new ContentView {
            Content = CreateHseEventEditContent(),
        };

        return mainContentView;
    }

    /// <summary>
    /// Rows are added in the order they appear top to bottom, and the stack sits in a ScrollView so
    /// a long description cannot push the lower rows out of reach.
    /// </summary>
    private View CreateHseEventEditContent() {

        ScrollView mainScrollView = new ScrollView();
        var verticalStackLayout = new VerticalStackLayout {
            Spacing = 15,
        };

        verticalStackLayout.Children.Add( CreateHseTypeFormControlLayout() );
        verticalStackLayout.Children.Add( CreateDescriptionFormControlLayout() );
        verticalStackLayout.Children.Add( CreateDateFormControlLayout() );
        verticalStackLayout.Children.Add( CreateTimeFormControlLayout() );

        // Adds a right-side inset of 10 units between the form and the scroll view's edge.
        mainScrollView.Content = verticalStackLayout.Paddings(0,0,10,0);

        return mainScrollView;
    }

    private FormControlLayout CreateHseTypeFormControlLayout() {

        Label formLabel = new Label{
            Style = smBoldLabelStyle,
        }.Text("H.S.E. Event Type:");

        // SelectedIndex is bound two-way to BindableValue, so that value is an index into the list
        // from GetDescriptionList. Index 0 selects the first description, and the view model has
        // to map indexes in that same order.
        InvalidOptionPicker<WatchfulModels.Enums.HealthSafetyEnvironmentType> typePicker = new InvalidOptionPicker<WatchfulModels.Enums.HealthSafetyEnvironmentType>("Please select a Value") {
            Style = smPickerStyle,
            ItemsSource = WatchfulModels.Enums.HealthSafetyEnvironmentTypeExtensions.GetDescriptionList(),

        }.Behaviors(
            CreateListOfPickerBehaviors($"SelectedHealthSafetyEnvironmentType.{this.isValidString}")
        ).Bind(
            Picker.SelectedIndexProperty,
            $"SelectedHealthSafetyEnvironmentType.{this.bindableValue}",
            mode: BindingMode.TwoWay
        );

        // Text shows the first entry of Errors through the converter; visibility is the inverse of
        // IsValid, so the label shows only while the field is invalid.
        Label errorLabel = new Label {
            Style = smErrorLabelStyle,
        }.Bind(Microsoft.Maui.Controls.Label.TextProperty, $"SelectedHealthSafetyEnvironmentType.{this.errorString}", converter: firstValidationErrorConverter)
        .Bind(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, $"SelectedHealthSafetyEnvironmentType.{this.isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(formLabel, typePicker, errorLabel, spacing: 5);
    }

    private FormControlLayout CreateDescriptionFormControlLayout() {

        Label formLabel = new Label {
            Style = smBoldLabelStyle
        }.Text("Description:");

        // AutoSize lets the editor grow as text is added, starting at 80 units high. MaxLength
        // stops input past maxDescriptionChars, and Text is bound to Description.Value.
        Editor formControl = new Editor
        {
            AutoSize = EditorAutoSizeOption.TextChanges,
            Style = smEditorStyle,
            MinimumHeightRequest = 80,
            MaxLength = maxDescriptionChars,
            Placeholder = "Description",
        }.Behaviors(
            CreateListOfEditorBehaviors($"Description.{this.isValidString}")
        ).Bind(
            Editor.TextProperty,
            $"Description.{this.valueString}"
        );

        Label errorLabel = new Label {
            Style = smErrorLabelStyle,
        }.Bind(Microsoft.Maui.Controls.Label.TextProperty, $"Description.{this.errorString}", converter: firstValidationErrorConverter)
        .Bind(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, $"Description.{this.isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(formLabel, formControl, errorLabel, spacing: 5);
    }

    /// <summary>
    /// Date and time rows pass no error label, so any validation problem on these fields is not
    /// shown beside them.
    /// </summary>
    private FormControlLayout CreateDateFormControlLayout() {

        Label formLabel = new Label {
            Style = smBoldLabelStyle,
        }.Text("Date:");

        // MaximumDate is bound to CurrentDay, so dates after it cannot be picked. The date goes
        // through dateOnlyConverter, and the format follows the current culture, e.g. M/d/yyyy
        // under en-US.
        var datePicker = new DatePicker {
            Style = smDatePickerStyle,
            Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,

        }.Bind(DatePicker.MaximumDateProperty, "CurrentDay")
        .Bind(DatePicker.DateProperty, $"SelectedDate.{this.valueString}", converter: dateOnlyConverter);

        return new FormControlLayout(formLabel, datePicker, spacing: 5);

    }

    private FormControlLayout CreateTimeFormControlLayout() {

        Label formLabel = new Label() {
            Style = smBoldLabelStyle,
        }.Text("Time:");

        // Uses the current culture's short time pattern, e.g. h:mm tt under en-US, and passes the
        // bound time through timeOnlyConverter.
        TimePicker timePicker = new TimePicker {
            Style = smTimePickerStyle,
            Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern,

        }.Bind(
            TimePicker.TimeProperty,
            $"SelectedTime.{this.valueString}",
            converter: timeOnlyConverter
        );

        return new FormControlLayout(formLabel, timePicker, spacing: 5);
    }

    #endregion

    #region Behavior Methods
    /// <summary>
    /// Returns two behaviors. One pushes the editor's validity into the given IsValid path, and the
    /// other runs ValidateCommand on every TextChanged, so validation runs once per keystroke.
    /// </summary>
    private Microsoft.Maui.Controls.Behavior[] CreateListOfEditorBehaviors(string bindingPath) {

        return new Microsoft.Maui.Controls.Behavior[] {
                new EditorValidationBehavior().Bind(
                        EditorValidationBehavior.IsValidProperty,
                        bindingPath
                ),

                new CommunityToolkit.Maui.Behaviors.EventToCommandBehavior {
                    EventName = "TextChanged",
                    Command = viewModel.ValidateCommand,
                }
            };
    }

    /// <summary>
    /// Runs ValidateCommand each time the selected index changes, including when the selection is
    /// cleared.
    /// </summary>
    private Microsoft.Maui.Controls.Behavior[] CreateListOfPickerBehaviors(string bindingPath) {

        return new Microsoft.Maui.Controls.Behavior[] {

                new CommunityToolkit.Maui.Behaviors.EventToCommandBehavior {
                    EventName = "SelectedIndexChanged",
                    Command = viewModel.ValidateCommand,
                }
            };
    }

    #endregion
}
