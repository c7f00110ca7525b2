/*
 * Builds a wildlife edit form inside a map popup and binds every control to a
 * SelectedWildlifeViewModel. The constructor stacks the field rows into a scrollable area, then
 * hands it to the base popup layout together with Save and Delete buttons. Most fields bind to a
 * member of the view model through a path such as "Description.Value", while "IsValid" and
 * "Errors" on the same member drive a red error label under the control. Picker, editor and
 * coordinate changes all run the view model's ValidateCommand, so those labels update as the user
 * edits.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using System.Globalization;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Behaviors;
using WatchfulAppMaui.CustomContentView.MapPopups.Wildlife;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.CustomContentView.MapPopups.Wildlife
{
    public class WildlifeEditPopup : MapPopup
    {
        /// <summary>
        /// Kept so the behaviors and coordinate command wiring can point at the view model
        /// directly, not only through bindings.
        /// </summary>
        private readonly SelectedWildlifeViewModel viewModel;
        private BindingDateOnlyConverter dateOnlyConverter = new();
        private BindingTimeOnlyConverter timeOnlyConverter = new();
        private BindingEnumConverter<WildlifeAction> wildlifeActionConverter = new();
        private BindingEnumConverter<WildlifeType> wildlifeTypeConverter = new();
        private BindingEnumConverter<CardinalDirection> cardinalDirectionConverter = new();
        /// <summary>
        /// Styles are looked up once when the popup is created, because field initializers run
        /// before the constructor body builds any control.
        /// </summary>
        private Style smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");
        private Style smErrorLabelStyle = ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
        private Style smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        private Style smEntryStyle = ApplicationWrapper.TryGetStyle("smEntryStyle");
        private Style smEditorStyle = ApplicationWrapper.TryGetStyle("smEditorStyle");
        private Style smPickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");
        private Style smDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
        private Style smTimePickerStyle = ApplicationWrapper.TryGetStyle("smTimePickerStyle");
        private FirstValidationErrorConverter firstValidationErrorConverter
           = new();
        private BindingInverseBooleanConverter inverseBoolConverter = new();
        /// <summary>
        /// These four strings are the path suffixes joined to a view model property name; for
        /// example nameof(SelectedWildlifeAction) + "." + isValidString gives
        /// "SelectedWildlifeAction.IsValid".
        /// </summary>
        private string value = "Value";
        private string bindableValue = "BindableValue";
        private string isValidString = "IsValid";
        private string errorString = "Errors";
        /// <summary>
        /// Controls are built in the constructor, so the view model passed here must already expose
        /// every bound member and command.
        /// </summary>
        public WildlifeEditPopup(SelectedWildlifeViewModel viewModel) : base(viewModel)
        {
            this.viewModel = viewModel;
            ContentView mainContentView = CreateMainContentView();
            // Save has no visibility binding, so it stays on screen; enabling it is left to
            // SaveCommand.
            Button saveButton = new Button()
                .Text("Save")
                .BindCommand(nameof(this.viewModel.SaveCommand));
            // Delete is shown or hidden by IsDeleteButtonVisible, which lets the same popup serve
            // records that can and cannot be deleted.
            Button deleteButton = new Button()
                .Text("Delete")
                .Bind(IsVisibleProperty, nameof(this.viewModel.IsDeleteButtonVisible))
                .BindCommand(nameof(this.viewModel.DeleteCommand));
            // The delete button is passed by name as mapPopupActionButton4, so it takes that slot
            // in the base layout rather than the next free one.
            Content = CreateMapPopupLayout(mainContentView, saveButton, mapPopupActionButton4: deleteButton);
        }

        private ContentView CreateMainContentView()
        {
            return new ContentView()
            {
                Content = CreateWildlifeEditContent(),
            };
        }

        /// <summary>
        /// The children's order here is the order of the rows on screen. The ScrollView lets the
        /// whole form scroll when it is taller than the popup, and the bottom padding of 10 keeps
        /// the last row clear of the popup edge.
        /// </summary>
        private View CreateWildlifeEditContent()
        {
            ScrollView scrollView = new();
            VerticalStackLayout contentVerticalStackLayout = new VerticalStackLayout()
            {
                Spacing = 15,
                Children =
                {
                    CreateWildlifeActionFormControlLayout(),
                    CreateWildlifeTypeFormControlLayout(),
                    CreateWildlifeSpeciesFormControlLayout(),
                    CreateDirectionOfTravelFormControlLayout(),
                    CreateDescriptionFormControlLayout(),
                    CreateDateFormControlLayout(),
                    CreateTimeFormControlLayout(),
                    CreateCoordinateContentView(),
                }
            }.Paddings(bottom: 10);
            scrollView.Content = contentVerticalStackLayout;
            return scrollView;
        }

        private FormControlLayout CreateWildlifeActionFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Action:");
            // SelectedIndex is two-way bound to SelectedWildlifeAction.BindableValue, so the view
            // model holds a position in the description list, not the enum itself. The list order
            // and the index the view model expects must therefore match.
            InvalidOptionPicker<WildlifeAction> descriptionEditor =
                new InvalidOptionPicker<WildlifeAction>("Please select a Value")
                {
                    Style = this.smPickerStyle,
                    ItemsSource = WildlifeActionExtensions.GetDescriptionList()
                }
                .Behaviors(CreateListOfPickerBehaviors(nameof(this.viewModel.SelectedWildlifeAction) + "." + this.isValidString))
                .Bind(
                    Picker.SelectedIndexProperty,
                    nameof(this.viewModel.SelectedWildlifeAction) + "." + this.bindableValue,
                    BindingMode.TwoWay);
            // The inverse converter turns IsValid true into hidden, so the label appears only
            // while the value is invalid. Its text is the Errors value run through
            // firstValidationErrorConverter.
            Label validationLabel = new Label()
            {
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.SelectedWildlifeAction) + "." + this.errorString,
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty,
                  nameof(this.viewModel.SelectedWildlifeAction) + "." + this.isValidString,
                  converter: this.inverseBoolConverter);

            // Each row is label, control and error label, stacked vertically with 5 units between
            // them.
            return new FormControlLayout(descriptionLabel,
                                         descriptionEditor,
                                         validationLabel,
                                         StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateWildlifeTypeFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Type:");
            // Same pattern as the action picker. The index round-trips through
            // SelectedWildlifeType.BindableValue, and each change raises SelectedIndexChanged,
            // which runs ValidateCommand.
            InvalidOptionPicker<WildlifeType> typeEditor =
                new InvalidOptionPicker<WildlifeType>("Please select a Value")
                {
                    Style = this.smPickerStyle,
                    ItemsSource = WildlifeTypeExtensions.GetDescriptionList()
                }
                .Behaviors(CreateListOfPickerBehaviors(nameof(this.viewModel.SelectedWildlifeType) + "." + this.isValidString))
                .Bind(
                    Picker.SelectedIndexProperty,
                    nameof(this.viewModel.SelectedWildlifeType) + "." + this.bindableValue,
                    BindingMode.TwoWay);
            Label validationLabel = new Label()
            {
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.SelectedWildlifeType) + "." + this.errorString,
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty,
                  nameof(this.viewModel.SelectedWildlifeType) + "." + this.isValidString,
                  converter: this.inverseBoolConverter);

            return new FormControlLayout(descriptionLabel,
                                         typeEditor,
                                         validationLabel,
                                         StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateWildlifeSpeciesFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Species:");
            // A plain Picker with no validation. Its items come one way from SpeciesList, and the
            // chosen item itself, not an index, is written back to SelectedSpecies.Value.
            Picker descriptionEditor =
                new Picker()
                {
                    Style = this.smPickerStyle,
                }
                .Bind(Picker.ItemsSourceProperty, nameof(this.viewModel.SpeciesList), BindingMode.OneWay)
                .Bind(Picker.SelectedItemProperty, nameof(this.viewModel.SelectedSpecies) + "." + this.value, BindingMode.TwoWay);

            // Null is passed in place of a validation label because species has no error display.
            return new FormControlLayout(descriptionLabel,
                                         descriptionEditor,
                                         null, StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateDirectionOfTravelFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Direction of Travel:");
            // Direction of travel uses the index-binding scheme of the other enum pickers, backed
            // by CardinalDirection's description list.
            InvalidOptionPicker<CardinalDirection> descriptionEditor =
                new InvalidOptionPicker<CardinalDirection>("Please select a Value")
                {
                    Style = this.smPickerStyle,
                    ItemsSource = CardinalDirectionExtensions.GetDescriptionList()
                }
                .Behaviors(CreateListOfPickerBehaviors(nameof(this.viewModel.SelectedDirectionOfTravel) + "." + this.isValidString))
                .Bind(
                    Picker.SelectedIndexProperty, 
                    nameof(this.viewModel.SelectedDirectionOfTravel) + "." + this.bindableValue,
                    BindingMode.TwoWay);
            Label validationLabel = new Label()
            {
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.SelectedDirectionOfTravel) + "." + this.errorString, 
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty, 
                  nameof(this.viewModel.SelectedDirectionOfTravel) + "." + this.isValidString,
                  converter: this.inverseBoolConverter);

            return new FormControlLayout(descriptionLabel,
                                         descriptionEditor,
                                         validationLabel,
                                         StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateDescriptionFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Description:");
            // AutoSize with TextChanges makes the editor grow as text is entered, starting from a
            // minimum height of 80. MaxLength caps input at maxDescriptionChars characters.
            Editor descriptionEditor = new Editor()
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                Style = this.smEditorStyle,
                MinimumHeightRequest = 80,
                MaxLength = maxDescriptionChars,
                Placeholder = "Description",
            }
            .Behaviors(CreateListOfEditorBehaviors(nameof(this.viewModel.Description) + "." + this.isValidString))
            .Bind(Editor.TextProperty,
            nameof(this.viewModel.Description) + "." + this.value);
            Label validationLabel = new Label()
            { 
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.Description) + "." + this.errorString, 
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty, 
                  nameof(this.viewModel.Description) + "." + this.isValidString,
                  converter: this.inverseBoolConverter);
            return new FormControlLayout(descriptionLabel,
                                         descriptionEditor,
                                         validationLabel,
                                         StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateDateFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Date:");
            // The format follows the device culture's short date pattern; under en-US that is
            // "M/d/yyyy". MaximumDate is bound to CurrentDay, so dates after it cannot be picked.
            DatePicker datePicker = new DatePicker()
            {
                Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                Style = this.smDatePickerStyle,
            }
            .Bind(DatePicker.MaximumDateProperty, nameof(this.viewModel.CurrentDay))
            .Bind(DatePicker.DateProperty,
                  nameof(this.viewModel.SelectedDate) + "." + this.value, 
                  converter: this.dateOnlyConverter);
            // Date and time rows pass null for the error label, so no validation message is shown
            // for them.
            return new FormControlLayout(descriptionLabel,
                                         datePicker, null, StackOrientation.Vertical, 5);
        }

        private FormControlLayout CreateTimeFormControlLayout()
        {
            Label descriptionLabel = new Label()
            {
                Style = this.smBoldLabelStyle
            }.Text("Time:");
            // The display uses the culture's short time pattern, and the value round-trips to
            // SelectedTime.Value through timeOnlyConverter.
            TimePicker timePicker = new TimePicker()
            {
                Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern,
                Style = this.smTimePickerStyle,
            }
            .Bind(TimePicker.TimeProperty,
                  nameof(this.viewModel.SelectedTime) + "." + this.value, 
                  converter: this.timeOnlyConverter);
            return new FormControlLayout(descriptionLabel,
                                         timePicker, null, StackOrientation.Vertical, 5);
        }

        private ContentView CreateCoordinateContentView()
        {
            // The vessel latitude and longitude come from OwnLatitude and OwnLongitude. The fields
            // that follow are bound to the record's own Latitude and Longitude.
            CoordinatesContentView coordinatesContentView = new CoordinatesContentView("Wildlife")
            .Bind(CoordinatesContentView.VesselLatitudeProperty, 
                  nameof(this.viewModel.OwnLatitude) + "." + this.value)
            .Bind(CoordinatesContentView.VesselLongitudeProperty, 
                  nameof(this.viewModel.OwnLongitude) + "." + this.value);
            // The vessel position control is disabled, so those values can only be changed through
            // the view model.
            coordinatesContentView.VesselPosition.IsEnabled = false;
            // Pressing the set-position button runs SetOwnPositionCommand through an
            // event-to-command behavior.
            coordinatesContentView.SetVesselPositionButton
                .Behaviors(new EventToCommandBehavior { EventName = "Pressed", Command = viewModel.SetOwnPositionCommand });
            coordinatesContentView.Bind(CoordinatesContentView.LatitudeProperty,
                                        nameof(this.viewModel.Latitude) + "." + this.value);
            ((Layout)coordinatesContentView.ContentLayout).Children.Add(new Label()
            { 
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.Latitude) + "." + this.errorString, 
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty,
                  nameof(this.viewModel.Latitude) + "." + this.isValidString, 
                  converter: this.inverseBoolConverter));
            // Coordinate edits raise PositionChanged, which runs ValidateCommand so the Latitude
            // and Longitude error labels update.
            coordinatesContentView.Behaviors(new EventToCommandBehavior { EventName = "PositionChanged", Command = viewModel.ValidateCommand });
            coordinatesContentView.Bind(CoordinatesContentView.LongitudeProperty, 
                                        nameof(this.viewModel.Longitude) + "." + this.value);
            ((Layout)coordinatesContentView.ContentLayout).Children.Add(new Label()
            { 
                Style = this.smErrorLabelStyle
            }
            .Bind(Label.TextProperty,
                  nameof(this.viewModel.Longitude) + "." + this.errorString, 
                  converter: this.firstValidationErrorConverter)
            .Bind(IsVisibleProperty,
                  nameof(this.viewModel.Longitude) + "." + this.isValidString,
                  converter: this.inverseBoolConverter));
            coordinatesContentView.SetVesselPositionButton.BindCommand(nameof(this.viewModel.SetOwnPositionCommand));
            return coordinatesContentView;
        }

        /// <summary>
        /// Behaviors do not take part in the visual tree's BindingContext inheritance, so
        /// IsValidProperty binds with source set explicitly to the view model. The returned array
        /// pairs that validation behavior with a TextChanged trigger for ValidateCommand.
        /// </summary>
        private Behavior[] CreateListOfEditorBehaviors(string bindingPath)
        {
            return new Behavior[] {
                new EditorValidationBehavior()
                    .Bind(EditorValidationBehavior.IsValidProperty,
                        bindingPath,
                        source: this.viewModel),
                new EventToCommandBehavior { EventName = "TextChanged", Command = viewModel.ValidateCommand },
                };
        }

        /// <summary>
        /// Builds the same pair as the editor version, but for an Entry, using
        /// EntryLineValidationBehaviour in place of EditorValidationBehavior.
        /// </summary>
        private Behavior[] CreateListOfEntryBehaviors(string bindingPath)
        {
            return new Behavior[] {
                new EntryLineValidationBehaviour()
                    .Bind(EntryLineValidationBehaviour.IsValidProperty,
                        bindingPath,
                        source: this.viewModel),
                new EventToCommandBehavior { EventName = "TextChanged", Command = viewModel.ValidateCommand },
                };
        }

        /// <summary>
        /// Pickers get only the SelectedIndexChanged trigger for ValidateCommand. The bindingPath
        /// argument is accepted but not used, so validity reaches the error label only through the
        /// view model's IsValid property.
        /// </summary>
        private Behavior[] CreateListOfPickerBehaviors(string bindingPath)
        {
            return new Behavior[] {
                new EventToCommandBehavior { EventName = "SelectedIndexChanged", Command = viewModel.ValidateCommand },
                };
        }
    }
}
