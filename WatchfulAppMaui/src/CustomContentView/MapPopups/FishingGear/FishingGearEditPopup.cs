/*
 * Builds the editable form for a fishing-gear map popup in code and binds each control to a member
 * of the SelectedFishingGearViewModel. Each bound member is addressed by sub-path: ".Value" or
 * ".BindableValue" for the data, ".IsValid" for the validity flag and ".Errors" for the messages.
 * Changes to text, selection or position run the view model's ValidateCommand through
 * EventToCommandBehavior. Each validated field has an error label that shows the first error and
 * is visible only while IsValid is false. Save and Delete go to the view model's commands, and
 * IsDeleteButtonVisible decides whether Delete is shown.
 */
using System.Globalization;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Shapes;
using WatchfulAppMaui.Behaviors;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.FishingGear;

public class FishingGearEditPopup : MapPopup
{
    #region Private Property

    private readonly SelectedFishingGearViewModel viewModel;

    /// <summary>
    /// Each converter is created once and shared by every binding in the popup that uses it.
    /// </summary>
    private BindingDateOnlyConverter dateOnlyConverter = new BindingDateOnlyConverter();
    private BindingTimeOnlyConverter timeOnlyConverter = new BindingTimeOnlyConverter();
    private BindingEnumConverter<FishingGearType> fishingGearTypeEnumConverter = new BindingEnumConverter<FishingGearType>();
    private FirstValidationErrorConverter firstValidationErrorConverter = new FirstValidationErrorConverter();
    private BindingInverseBooleanConverter inverseBoolConverter = new BindingInverseBooleanConverter();

    /// <summary>
    /// Styles are looked up once per popup, when the fields are initialised.
    /// </summary>
    private Style smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");
    private Style smErrorLabelStyle = ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
    private Style smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
    private Style smEntryStyle = ApplicationWrapper.TryGetStyle("smEntryStyle");
    private Style smEditorStyle = ApplicationWrapper.TryGetStyle("smEditorStyle");
    private Style smPickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");
    private Style smDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
    private Style smTimePickerStyle = ApplicationWrapper.TryGetStyle("smTimePickerStyle");

    /// <summary>
    /// Suffixes added to a view-model member name to build binding paths, e.g. VesselName plus "."
    /// plus "IsValid" gives "VesselName.IsValid".
    /// </summary>
    private string valueString = "Value";
    private string bindableValue = "BindableValue";
    private string isValidString = "IsValid";
    private string errorString = "Errors";
    #endregion

    #region Constructor
    public FishingGearEditPopup(SelectedFishingGearViewModel viewModel) : base(viewModel)
    {
        // Must be assigned before CreateMainContentView, because the behavior lists read
        // viewModel.ValidateCommand while the controls are built. Moving this line later would
        // leave the field null at that point; nameof only needs the name and would not fail.
        this.viewModel = viewModel;

        var mainContentView = CreateMainContentView();
        var saveButton = new Button { Text = "Save" }.BindCommand(nameof(viewModel.SaveCommand));
        var deleteButton = new Button { Text = "Delete" }
                            .Bind(IsVisibleProperty, nameof(viewModel.IsDeleteButtonVisible))
                            .BindCommand(nameof(viewModel.DeleteCommand));

        Content = CreateMapPopupLayout(mainContentView, saveButton, null, null, deleteButton);
    }

    #endregion
    #region Create Content View
    private ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateFishingGearEditContent()
        };
    }

    private View CreateFishingGearEditContent()
    {
        // Fields are stacked in this order, 15 units apart. Paddings takes left, top, right,
        // bottom, so only the right side gets 10 units.
        return new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Spacing = 15,
                Children =
                {
                    CreateFishingGearTypeFormControlLayout(),
                    CreateVesselNameFormControlLayout(),
                    CreateDescriptionFormControlLayout(),
                    CreateDateFormControlLayout(),
                    CreateTimeFormControlLayout(),
                    CreateCoordinateContentView()
                }
            }.Paddings(0, 0, 10, 0)
        };
    }
    #endregion
    #region Create Input Forms
    private FormControlLayout CreateFishingGearTypeFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
                    .Text("Gear Type:");

        // The picker lists the gear-type descriptions and binds SelectedIndex two-way to
        // SelectedFishingGearType.BindableValue, so the view model side works with the position in
        // that list, not the text. Only SelectedIndexChanged triggers validation here.
        var fishingGearTypePicker = new InvalidOptionPicker<FishingGearType>("Please select a Value")
        {
            Style = smPickerStyle,
            ItemsSource = FishingGearTypeExtensions.GetDescriptionList()
        }
            .Behaviors(CreateListOfPickerBehaviors($"{nameof(viewModel.SelectedFishingGearType)}.{isValidString}"))
            .Bind(Picker.SelectedIndexProperty, $"{nameof(viewModel.SelectedFishingGearType)}.{bindableValue}",BindingMode.TwoWay);

        // The same error-label pattern is used for every validated field. Its text is the first
        // entry of Errors via firstValidationErrorConverter, and its visibility is IsValid
        // inverted, so it appears only while the field is invalid.
        var label4 = new Label { Style = smErrorLabelStyle }
                     .Bind(Label.TextProperty, $"{nameof(viewModel.SelectedFishingGearType)}.{errorString}", converter: firstValidationErrorConverter)
                     .Bind(VisualElement.IsVisibleProperty, $"{nameof(viewModel.SelectedFishingGearType)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(label, fishingGearTypePicker, label4);
    }

    private FormControlLayout CreateVesselNameFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
            .Text("Name");

        // Input is capped at 30 characters. The validation behavior's IsValid is bound to
        // VesselName.IsValid, and each TextChanged runs ValidateCommand.
        var editor = new Entry
        {
            Placeholder = "Vessel's Name",
            MaxLength = 30,
            Style = smEntryStyle
        }
            .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.VesselName)}.{isValidString}"))
            .Bind(Entry.TextProperty, $"{nameof(viewModel.VesselName)}.{valueString}");

        var label2 = new Label { Style = smErrorLabelStyle }
                     .Bind(Label.TextProperty, $"{nameof(viewModel.VesselName)}.{errorString}", converter: firstValidationErrorConverter)
                     .Bind(VisualElement.IsVisibleProperty, $"{nameof(viewModel.VesselName)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(label, editor, label2);
    }

    private FormControlLayout CreateDescriptionFormControlLayout()
    {
        var label = new Label { Text = "Description:", Style = smBoldLabelStyle };

        // With TextChanges auto-sizing, the editor grows as text is entered, starting from a
        // minimum height of 80.
        var descriptionEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, Style = smEditorStyle, MinimumHeightRequest = 80, MaxLength = maxDescriptionChars, Placeholder = "Description" }
            .Behaviors(CreateListOfEditorBehaviors($"{nameof(viewModel.Description)}.{isValidString}"))
            .Bind(Editor.TextProperty, $"{nameof(viewModel.Description)}.{valueString}");

        var label3 = new Label { Style = smErrorLabelStyle }
                     .Bind(Label.TextProperty, $"{nameof(viewModel.Description)}.{errorString}", converter: firstValidationErrorConverter)
                     .Bind(VisualElement.IsVisibleProperty, $"{nameof(viewModel.Description)}.{isValidString}", converter: inverseBoolConverter);

        return new FormControlLayout(label, descriptionEditor, label3);
    }


    private FormControlLayout CreateDateFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
            .Text("Date:");

        // MaximumDate comes from the view model's CurrentDay, so later dates can't be picked, and
        // Date is bound two-way through dateOnlyConverter. The format is the current culture's
        // short date pattern, read once when the popup is built. Date and time get no validation
        // behaviors or error labels.
        var datePicker = new DatePicker { Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, Style = smDatePickerStyle }
            .Bind(DatePicker.MaximumDateProperty, "CurrentDay")
            .Bind(DatePicker.DateProperty, $"{nameof(viewModel.SelectedDate)}.{valueString}", BindingMode.TwoWay, converter: dateOnlyConverter);

        return new FormControlLayout(label, datePicker);
    }

    private FormControlLayout CreateTimeFormControlLayout()
    {
        var label = new Label { Style = smBoldLabelStyle }
            .Text("Time:");

        var timePicker = new TimePicker { Style = smTimePickerStyle, Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern }
            .Bind(TimePicker.TimeProperty, $"{nameof(viewModel.SelectedTime)}.{valueString}", BindingMode.TwoWay, converter: timeOnlyConverter);

        return new FormControlLayout(label, timePicker);
    }

    private ContentView CreateCoordinateContentView()
    {
        // The own-vessel latitude and longitude are bound two-way to OwnLatitude and OwnLongitude.
        var coordinateView = new CoordinatesContentView("Target Vessel")
            .Bind(CoordinatesContentView.VesselLatitudeProperty, $"{nameof(viewModel.OwnLatitude)}.{valueString}", BindingMode.TwoWay)
            .Bind(CoordinatesContentView.VesselLongitudeProperty, $"{nameof(viewModel.OwnLongitude)}.{valueString}", BindingMode.TwoWay);

        // Disabling VesselPosition keeps the own-vessel fields from being typed into;
        // SetVesselPositionButton is wired to SetOwnPositionCommand at the end of this method.
        coordinateView.VesselPosition.IsEnabled = false;

        coordinateView.Bind(CoordinatesContentView.LatitudeProperty, $"{nameof(viewModel.TargetLatitude)}.{valueString}", BindingMode.TwoWay);

        // The error labels are appended after ContentLayout's existing children, latitude's first
        // and then longitude's.
        coordinateView.ContentLayout.Children.Add(new Label { Style = smErrorLabelStyle }
                                     .Bind(Label.TextProperty, $"{nameof(viewModel.TargetLatitude)}.{errorString}", converter: firstValidationErrorConverter)
                                     .Bind(VisualElement.IsVisibleProperty, $"{nameof(viewModel.TargetLatitude)}.{isValidString}", converter: inverseBoolConverter));

        // PositionChanged runs the same ValidateCommand as the text fields, so changing the target
        // position re-runs validation.
        coordinateView.Behaviors(new EventToCommandBehavior
        {
            EventName = "PositionChanged",
            Command = viewModel.ValidateCommand
        });

        coordinateView.Bind(CoordinatesContentView.LongitudeProperty, $"{nameof(viewModel.TargetLongitude)}.{valueString}", BindingMode.TwoWay);

        coordinateView.ContentLayout.Children.Add(new Label { Style = smErrorLabelStyle }
                                     .Bind(Label.TextProperty, $"{nameof(viewModel.TargetLongitude)}.{errorString}", converter: firstValidationErrorConverter)
                                     .Bind(VisualElement.IsVisibleProperty, $"{nameof(viewModel.TargetLongitude)}.{isValidString}", converter: inverseBoolConverter));

        coordinateView.SetVesselPositionButton.BindCommand(nameof(viewModel.SetOwnPositionCommand));
        return coordinateView;
    }

    #endregion

    /// <summary>
    /// The validation behavior has IsValid bound to the given path, and a second behavior runs
    /// ValidateCommand on every TextChanged. The command object is read from the view model once
    /// here, so replacing the command later is not picked up.
    /// </summary>
    private Behavior[] CreateListOfEditorBehaviors(string bindingPath)
    {
        return new Behavior[]
        {
            new EditorValidationBehavior()
                    .Bind(EditorValidationBehavior.IsValidProperty, bindingPath),
            new EventToCommandBehavior
            {
                EventName = "TextChanged",
                Command = viewModel.ValidateCommand
            },
        };
    }

    /// <summary>
    /// Same pairing as the editor list, but with EntryLineValidationBehaviour for single-line Entry
    /// controls.
    /// </summary>
    private Behavior[] CreateListOfEntryBehaviors(string bindingPath)
    {
        return new Behavior[]
        {
            new EntryLineValidationBehaviour()
                    .Bind(EntryLineValidationBehaviour.IsValidProperty, bindingPath),
            new EventToCommandBehavior
            {
                EventName = "TextChanged",
                Command = viewModel.ValidateCommand
            },
        };
    }

    /// <summary>
    /// Pickers get only the command behavior, raised by SelectedIndexChanged.
    /// </summary>
    private Behavior[] CreateListOfPickerBehaviors(string bindingPath)
    {
        return new Behavior[]
        {
            new EventToCommandBehavior
            {
                EventName = "SelectedIndexChanged",
                Command = viewModel.ValidateCommand
            },
        };
    }
}
