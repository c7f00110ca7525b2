/*
 * Builds the edit form for a communication in code: pickers for communication type and call type,
 * a description editor, and date and time pickers, each bound by path into the view model. The
 * validated fields each get an error label beneath them. A picker selection or an editor text
 * change runs the view model's ValidateCommand, whose IsValid and Errors results drive the text
 * and visibility of the error labels. The Save and Delete buttons bind to commands by name, and
 * Delete shows only while IsDeleteButtonVisible is true. Field initialisers run before the
 * constructor body, so the styles and path pieces are ready when the form is built.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using System.Windows;
using WatchfulAppMaui.Behaviors;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulAppMaui.Validations;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.Communication;

/// <summary>
/// Popup for editing a communication. Every field binds to a "&lt;view model
/// property&gt;.&lt;ValidatableObject member&gt;" path, resolved against the popup's binding context when
/// it is shown.
/// </summary>
public class CommunicationEditPopup : MapPopup
{
    /// <summary>
    /// Kept so the behaviors can reach its ValidateCommand and so nameof can name its properties
    /// when building paths.
    /// </summary>
    private readonly SelectedCommunicationViewModel viewModel;
    /// <summary>
    /// One converter instance per kind, shared by every binding in this popup that uses it.
    /// </summary>
    private BindingDateOnlyConverter dateOnlyConverter = new BindingDateOnlyConverter();
    private BindingTimeOnlyConverter timeOnlyConverter = new BindingTimeOnlyConverter();
    private BindingEnumConverter<CommunicationType> communicationTypeConverter = new BindingEnumConverter<CommunicationType>();
    private BindingEnumConverter<CallType> callTypeConverter = new BindingEnumConverter<CallType>();
    private FirstValidationErrorConverter firstValidationErrorConverter = new FirstValidationErrorConverter();
    private BindingInverseBooleanConverter inverseBoolConverter = new BindingInverseBooleanConverter();


    /// <summary>
    /// Styles are looked up by resource key once per popup, when it is created.
    /// </summary>
    private Style smBoldLabelStyle = Helpers.ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
    private Style smPickerStyle = Helpers.ApplicationWrapper.TryGetStyle("smPickerStyle");
    private Style smDatePickerStyle = Helpers.ApplicationWrapper.TryGetStyle("smDatePickerStyle");
    private Style smTimePickerStyle = Helpers.ApplicationWrapper.TryGetStyle("smTimePickerStyle");
    private Style smErrorLabelStyle = Helpers.ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
    private Style smEditorStyle = Helpers.ApplicationWrapper.TryGetStyle("smEditorStyle");

    /// <summary>
    /// nameof yields only the member name, so these hold "Value", "BindableValue", "IsValid" and
    /// "Errors", whatever the generic argument. A full path then reads like "Description.Value".
    /// </summary>
    private string valueString = nameof(ValidatableObject<object>.Value);
    private string bindableValue = nameof(ValidatableEnumPickerItem<CommunicationType>.BindableValue);
    private string isValidString = nameof(ValidatableObject<object>.IsValid);
    private string errorString = nameof(ValidatableObject<object>.Errors);
    /// <summary>
    /// Builds the form first, then wraps it with the Save and Delete buttons. The command names are
    /// resolved against the binding context and are not checked here.
    /// </summary>
    public CommunicationEditPopup(SelectedCommunicationViewModel viewModel)
        : base(viewModel)
    {
        this.viewModel = viewModel;
        ContentView mainContent = CreateMainContentView();

        Button editButton = new Button { Text = "Save" }
            .BindCommand("SaveCommand");

        Button deleteButton = new Button { Text = "Delete" }
           .Bind(Button.IsVisibleProperty, nameof(viewModel.IsDeleteButtonVisible))
           .BindCommand("DeleteCommand");
        Content = CreateMapPopupLayout(mainContent, editButton, null, null, deleteButton);
    }
    private ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateCommunicationtEditContent()
        };
    }
    /// <summary>
    /// Fields appear top to bottom in the order listed, 15 units apart, with right padding inside
    /// the scroll view.
    /// </summary>
    private View CreateCommunicationtEditContent()
    {
        return new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Spacing = 15,
                Children =
                {
                    CreateCommunicationTypeFormControlLayout(),
                    CreateCallTypeFormControlLayout(),
                    CreateDescriptionFormControlLayout(),
                    CreateDateFormControlLayout(),
                    CreateTimeFormControlLayout()
                }
            }.Paddings(right: 10)
        };
    }

    /// <summary>
    /// Binds SelectedIndex two-way to BindableValue, so each index follows the order of the
    /// description list used as ItemsSource. Reordering that list changes which member each index
    /// stands for.
    /// </summary>
    private FormControlLayout CreateCommunicationTypeFormControlLayout()
    {
        Label communicationTypeLabel = new Label { Style = smBoldLabelStyle }.Text($"Communication Type:");

        Picker communicationTypePicker = new InvalidOptionPicker<CommunicationType>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = CommunicationTypeExtensions.GetDescriptionList()
        }
        .Behaviors(CreateListOfPickerBehaviors($"{nameof(viewModel.SelectedCommunicationType)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(viewModel.SelectedCommunicationType)}.{bindableValue}", mode: BindingMode.TwoWay);

        // Shown only while IsValid is false, with the first of the current errors as its text.
        Label communicationTypeErrorLabel = new Label { Style = smErrorLabelStyle }
            .Bind(Label.TextProperty, $"{nameof(viewModel.SelectedCommunicationType)}.{errorString}", converter: firstValidationErrorConverter)
            .Bind(IsVisibleProperty, $"{nameof(viewModel.SelectedCommunicationType)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(communicationTypeLabel, communicationTypePicker, communicationTypeErrorLabel, StackOrientation.Vertical, 5);
    }
    /// <summary>
    /// Uses the same layout and bindings as the communication type field, applied to the call type.
    /// </summary>
    private FormControlLayout CreateCallTypeFormControlLayout()
    {
        Label callTypeLabel = new Label { Style = smBoldLabelStyle }.Text($"Call Type:");

        Picker callTypePicker = new InvalidOptionPicker<CallType>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = CallTypeExtensions.GetDescriptionList()
        }
        .Behaviors(CreateListOfPickerBehaviors($"{nameof(viewModel.SelectedCallType)}.{isValidString}"))
        .Bind(Picker.SelectedIndexProperty, $"{nameof(viewModel.SelectedCallType)}.{bindableValue}", mode: BindingMode.TwoWay);

        Label callTypeErrorLabel = new Label { Style = smErrorLabelStyle }
            .Bind(Label.TextProperty, $"{nameof(viewModel.SelectedCallType)}.{errorString}", converter: firstValidationErrorConverter)
            .Bind(IsVisibleProperty, $"{nameof(viewModel.SelectedCallType)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(callTypeLabel, callTypePicker, callTypeErrorLabel, StackOrientation.Vertical, 5);
    }
    /// <summary>
    /// Editor text binds to Description.Value, which is two-way by default for Editor.Text. Input
    /// is capped at maxDescriptionChars, and the box grows with its text from an 80-unit minimum.
    /// </summary>
    private FormControlLayout CreateDescriptionFormControlLayout()
    {
        Label descriptionLabel = new Label { Style = smBoldLabelStyle }.Text($"Description:");

        Editor descriptionEditor = new Editor
        {
            AutoSize = EditorAutoSizeOption.TextChanges,  // Enable automatic resizing
            Style = smEditorStyle,
            MinimumHeightRequest = 80,
            MaxLength = maxDescriptionChars,
            Placeholder = "Description"
        }
        .Behaviors(CreateListOfEditorBehaviors($"{nameof(viewModel.Description)}.{isValidString}"))
        .Bind(Editor.TextProperty, $"{nameof(viewModel.Description)}.{valueString}");

        Label descriptionErrorLabel = new Label { Style = smErrorLabelStyle }
            .Bind(Label.TextProperty, $"{nameof(viewModel.Description)}.{errorString}", converter: firstValidationErrorConverter)
            .Bind(IsVisibleProperty, $"{nameof(viewModel.Description)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(descriptionLabel, descriptionEditor, descriptionErrorLabel, StackOrientation.Vertical, 5);
    }
    /// <summary>
    /// The upper limit comes from a CurrentDay property on the binding context. The DateOnly value
    /// passes through dateOnlyConverter in both directions and is displayed in the device's short
    /// date pattern. This field has no error label.
    /// </summary>
    private FormControlLayout CreateDateFormControlLayout()
    {
        Label dateLabel = new Label { Style = smBoldLabelStyle }.Text($"Date:");
        DatePicker datePicker = new DatePicker()
        {
            Style = smDatePickerStyle,
            Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
        }.Bind(DatePicker.MaximumDateProperty, "CurrentDay"
        ).Bind(DatePicker.DateProperty, $"{nameof(viewModel.SelectedDate)}.{valueString}", converter: dateOnlyConverter);

        return new FormControlLayout(dateLabel, datePicker, null, StackOrientation.Vertical, 5);
    }
    /// <summary>
    /// The TimeOnly value passes through timeOnlyConverter, so write-back keeps only hour and
    /// minute. It is displayed in the short time pattern and has no error label.
    /// </summary>
    private FormControlLayout CreateTimeFormControlLayout()
    {
        Label timeLabel = new Label { Style = smBoldLabelStyle }.Text($"Time:");
        TimePicker timePicker = new TimePicker { Style = smTimePickerStyle, Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern }
           .Bind(TimePicker.TimeProperty, $"{nameof(viewModel.SelectedTime)}.{valueString}", converter: timeOnlyConverter);

        return new FormControlLayout(timeLabel, timePicker, null, StackOrientation.Vertical, 5);
    }
    /// <summary>
    /// EditorValidationBehavior's IsValid is bound to the ValidatableObject's IsValid at bindingPath.
    /// </summary>
    private Behavior[] CreateListOfEditorBehaviors(string bindingPath)
    {
        // The second behavior runs ValidateCommand on every text change, which refreshes the
        // IsValid that the first behavior reads.
        return new Behavior[]
        {
            new EditorValidationBehavior().Bind(EditorValidationBehavior.IsValidProperty, bindingPath),
            new EventToCommandBehavior{ EventName = "TextChanged", Command = viewModel.ValidateCommand }
        };
    }
    /// <summary>
    /// Each selection change runs ValidateCommand, so the picker's validity and error label update
    /// as soon as a value is picked.
    /// </summary>
    private Behavior[] CreateListOfPickerBehaviors(string bindingPath)
    {
        return new Behavior[]
        {
            new EventToCommandBehavior{ EventName = "SelectedIndexChanged", Command = viewModel.ValidateCommand }
        };

    }
}
