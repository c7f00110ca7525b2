/*
 * Builds a scrollable edit form for a logged vessel inside a map popup, with every control bound
 * to properties of SelectedLoggedVesselViewModel. Most editable fields follow one pattern: the
 * control binds to the "Value" part of a view-model property, an error label shows the first entry
 * of its "Errors" and appears only while its "IsValid" is false, and a behavior fires the view
 * model's ValidateCommand whenever text or selection changes. The constructor builds the form,
 * adds a Save button and a Delete button bound to view-model commands, and passes all three to the
 * base class's CreateMapPopupLayout. Field initializers create the converters and look up the
 * styles before the constructor body runs, so they are ready when the form is built.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using System.ComponentModel;
using System.Globalization;
using WatchfulAppMaui.Behaviors;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulCore;
using WatchfulModels;
using WatchfulModels.Enums;
using Application = Microsoft.Maui.Controls.Application;
using Label = Microsoft.Maui.Controls.Label;
using StackOrientation = Microsoft.Maui.Controls.StackOrientation;
using TextAlignment = Microsoft.Maui.TextAlignment;
using View = Microsoft.Maui.Controls.View;

namespace WatchfulAppMaui.CustomContentView.MapPopups.LoggedVessel
{
    /// <summary>
    /// Popup that edits one logged vessel. It is a MapPopup and receives the same view model it
    /// passes to its base constructor.
    /// </summary>
    public class LoggedVesselEditPopup : MapPopup
    {
        /// <summary>
        /// Kept so that nameof can build the binding paths and so that commands such as
        /// ValidateCommand and SetOwnPositionCommand can be handed straight to behaviors. The
        /// string paths only resolve at runtime if the binding context exposes properties with
        /// these same names.
        /// </summary>
        private readonly SelectedLoggedVesselViewModel viewModel;
        
        // BindingConverters
        // to convert DateOnly etc in UI elements
        private BindingDateOnlyConverter dateOnlyConverter = new();
        /// <summary>
        /// Converts between the view model's time value and TimePicker.Time. The date converter on
        /// the line above does the same between the view model's date and DatePicker.Date.
        /// </summary>
        private BindingTimeOnlyConverter timeOnlyConverter = new();
        private BindingEnumConverter<TypeOfVessel> typeOfVesselEnumConverter = new();
        private BindingEnumConverter<TargetMethod> targetMethodEnumConverter = new();
        private BindingEnumConverter<ThreatRating> threatRatingEnumConverter = new();

        // convert returned collection of error messages in UI elements
        private FirstValidationErrorConverter firstValidationErrorConverter = new();
        /// <summary>
        /// Turns IsValid into IsVisible for every error label. true becomes false, which hides the
        /// label; false becomes true, which shows it under the control.
        /// </summary>
        private BindingInverseBooleanConverter inverseBoolConverter = new();

        // Styles
        // global Styles used in this Content View
        Style smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");
        /// <summary>
        /// Each style is looked up by its key once for each popup instance, when the fields are
        /// initialized, and is then shared by every control that sets it.
        /// </summary>
        Style smErrorLabelStyle = ApplicationWrapper.TryGetStyle("smErrorLabelStyle");
        Style smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        Style smEntryStyle = ApplicationWrapper.TryGetStyle("smEntryStyle");
        Style smEditorStyle = ApplicationWrapper.TryGetStyle("smEditorStyle");
        Style smPickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");
        Style smDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
        Style smTimePickerStyle = ApplicationWrapper.TryGetStyle("smTimePickerStyle");

        /// <summary>
        /// These strings form the second part of every binding path. For example,
        /// nameof(viewModel.VesselName) plus valueString gives "VesselName.Value". Because the
        /// paths are plain strings, renaming a member of the wrapper type stops the binding without
        /// any compile error.
        /// </summary>
        private string valueString = "Value";
        /// <summary>
        /// Used only as the path segment for the pickers' SelectedIndex, which is an int. The
        /// wrappers behind SelectedTypeOfVessel and SelectedThreatRating must therefore expose a
        /// BindableValue that works as an index.
        /// </summary>
        private string bindableValue = "BindableValue";
        private string isValidString = "IsValid";
        private string errorString = "Errors";

        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="viewModel"> ViewModel for this CustomContentView, of type SelectedLoggedVesselViewModel </param>
        public LoggedVesselEditPopup(SelectedLoggedVesselViewModel viewModel) : base(viewModel)
        {
            // assign ViewModel from constructor paramter
            this.viewModel = viewModel;

            // create View in self defined methods
            // instantiate Controls in these methods
            Microsoft.Maui.Controls.ContentView mainContentView = CreateMainContentView();            
            // BindCommand binds the button's Command by path, so the command resolves through the
            // binding context and not through the viewModel field.
            Microsoft.Maui.Controls.Button saveButton = new Microsoft.Maui.Controls.Button { Text = "Save" }.BindCommand(nameof(SelectedLoggedVesselViewModel.SaveCommand));

            // Hidden whenever IsDeleteButtonVisible is false. It is passed by name as
            // mapPopupActionButton4, so the action slots between the save button and this one keep
            // their default values.
            Microsoft.Maui.Controls.Button deleteButton =
                new Microsoft.Maui.Controls.Button
                {
                    Text = "Delete"
                }
                // The delete command closes the popup once the user confirms.
                .Bind(IsVisibleProperty, nameof(viewModel.IsDeleteButtonVisible))
                .BindCommand(nameof(viewModel.DeleteCommand));
            
            // assign View to the Content property
            Content = CreateMapPopupLayout(mainContentView,saveButton,mapPopupActionButton4: deleteButton);
        }


        /// <summary>
        /// Create the main content view displayed in the popup
        /// </summary>
        /// <returns>the main content view in the popup</returns>
        private ContentView CreateMainContentView()
        {
            // create the content view returned
            // return a ContentView containing the user controls
            return new ContentView()
            {
                // add the main content to the ContentView
                Content = CreateVesselEditContent()
            };
        }

        #endregion

        #region CreateMainContent

        /// <summary>
        /// Create the main content for this Content View control
        /// </summary>
        /// <returns>a Content of type View containng the display of this Content View control</returns>
        private View CreateVesselEditContent()
        {
            // The ScrollView lets the long form scroll inside the popup. The order of Children is
            // the order on screen, from targeting method down to position, with 15 units between
            // rows and 10 units of padding on the right of the stack.
            return new ScrollView
            {
                Content = new VerticalStackLayout
                {
                    Spacing = 15,
                    Children =
                    {
                        // targeting method
                        CreateTargetingMethodControlLayout(),
                        // MMSI
                        CreateMmsiControlLayout(),
                        // vessel name
                        CreateVesselNameFormControlLayout(),
                        // description
                        CreateDescriptionFormControlLayout(),
                        // target COG
                        CreateTargetCogFormControlLayout(),
                        // target SOG
                        CreateTargetSogFormControlLayout(),
                        // own COG
                        CreateOwnCogFormControlLayout(),
                        // own SOG
                        CreateOwnSogFormControlLayout(),
                        // distance
                        CreateLabelFormControlLayout("Distance to Asset",nameof(viewModel.DistanceToAsset)),
                        // bearing
                        CreateLabelFormControlLayout("Bearing to Asset",nameof(viewModel.BearingToAsset)),
                        // closest point of approach to asset
                        CreateLabelFormControlLayout("CPA to Asset",nameof(viewModel.CpaToAsset)),
                        // time to closest point of approach to asset
                        CreateLabelFormControlLayout("TCPA to Asset",nameof(viewModel.TcpaToAsset)),
                        // type of vessel
                        CreateTypeOfVesselFormControlLayout(),
                        // threat rating
                        CreateThreatRatingFormControlLayout(),
                        // date
                        CreateDateFormControlLayout(),
                        // time
                        CreateTimeFormControlLayout(),
                        // position
                        CreateCoordinateContentView()
                    }
                }.Paddings(right: 10)
            };
        }


        #endregion

        #region CreateUserControls

        // targeting method
        private FormControlLayout CreateTargetingMethodControlLayout()
        {
            // A read-only row. The one-way binding reads SelectedTargetMethod.Value, and a new
            // enum-to-string converter shows the text from TargetMethodExtensions.GetDescription
            // instead of the enum member name.
            return new FormControlLayout(
                lable: new Label
                {
                    FontAttributes = FontAttributes.Bold,
                }.Text("Targetting Method:"),
                control: new Label()
                    .Bind(Label.TextProperty, path: $"{nameof(viewModel.SelectedTargetMethod)}.{valueString}", mode: BindingMode.OneWay,
                    converter: new BindingEnumToStringConverter<TargetMethod>(TargetMethodExtensions.GetDescription)
                ),
                spacing: 5
            );
        }

        // MMSI
        private FormControlLayout CreateMmsiControlLayout()
        {
            // Shows the MMSI as a read-only label through a one-way binding to MMSI.Value, so this
            // row never writes back to the view model.
            return new FormControlLayout(
                lable: new Label
                {
                    FontAttributes = FontAttributes.Bold,
                }.Text("MMSI:"),
                control: new Label()
                    .Bind(Label.TextProperty, path: $"{nameof(viewModel.MMSI)}.{valueString}", mode: BindingMode.OneWay),
                spacing: 5
            );
        }

        // vessel name
        private FormControlLayout CreateVesselNameFormControlLayout()
        {
            // An editable name field limited to 30 characters. Entry.Text binds two-way by
            // default, so each keystroke writes VesselName.Value, and the TextChanged behavior
            // then runs ValidateCommand so the error label below reflects the new text.
            return new FormControlLayout(
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text: "Name"),
                control: new Entry
                {
                    Style = smEntryStyle,
                    Placeholder = "Vessel's Name",
                    MaxLength = 30
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.VesselName)}.{isValidString}"))
                    .Bind(Entry.TextProperty, path: $"{nameof(viewModel.VesselName)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path: $"{nameof(viewModel.VesselName)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.VesselName)}.{isValidString}", converter: inverseBoolConverter),
            spacing: 5
            );
        }

        /// <summary>
        /// An editable MMSI row. It uses the same entry, validation and error-label pattern as the
        /// other entries, in place of the read-only label that CreateMmsiControlLayout produces.
        /// </summary>
        private FormControlLayout CreateMmsiFormControlLayout()
        {
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"MMSI:"),
                control: new Entry
                {
                    Style = smEntryStyle,
                    Placeholder = "MMSI"
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.MMSI)}.{isValidString}")) 
                    .Bind(Entry.TextProperty, path:$"{nameof(viewModel.MMSI)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.MMSI)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path:$"{nameof(viewModel.MMSI)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
            );
        }


        // vessel description
        private FormControlLayout CreateDescriptionFormControlLayout()
        {
            // A multi-line description field. With EditorAutoSizeOption.TextChanges the editor
            // grows as text is added, starting from at least 80 units high. Input is capped at
            // maxDescriptionChars, and validation runs through the editor behaviors on every
            // TextChanged.
            return new FormControlLayout(
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Description:"),
                control: new Editor
                {
                    Style = smEditorStyle,
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    MinimumHeightRequest = 80,
                    Placeholder = "Description",
                    MaxLength = maxDescriptionChars
                }
                    .Behaviors(CreateListOfEditorBehaviors($"{nameof(viewModel.Description)}.{isValidString}"))
                    .Bind(Editor.TextProperty, path: $"{nameof(viewModel.Description)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path: $"{nameof(viewModel.Description)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.Description)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
                );
        }

        // target COG
        private FormControlLayout CreateTargetCogFormControlLayout()
        {
            // The target's course over ground, entered as text. It is written into
            // TargetCourseOverGround.Value and re-validated on each change. Any error shows in the
            // label below.
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Target Course Over Ground:"),

                control: new Entry 
                {
                    Style = smEntryStyle,
                    Placeholder = "Target Course over Ground"
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.TargetCourseOverGround)}.{isValidString}"))
                    .Bind(Entry.TextProperty, path:$"{nameof(viewModel.TargetCourseOverGround)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.TargetCourseOverGround)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path:$"{nameof(viewModel.TargetCourseOverGround)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
            );
        }

        // target SOG
        private FormControlLayout CreateTargetSogFormControlLayout()
        {
            // The target's speed over ground. It uses the same two-way entry, validate-on-change
            // behavior and error label as the course field above.
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Target Speed Over Ground:"),
                control: new Entry
                {
                    Style = smEntryStyle,
                    Placeholder = "Target Speed over Ground"
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.TargetSpeedOverGround)}.{isValidString}")) 
                    .Bind(Entry.TextProperty, path:$"{nameof(viewModel.TargetSpeedOverGround)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.TargetSpeedOverGround)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path:$"{nameof(viewModel.TargetSpeedOverGround)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
            );
        }


        // own COG
        private FormControlLayout CreateOwnCogFormControlLayout()
        {
            // Own course over ground. It follows the same entry pattern, bound to
            // OwnCourseOverGround, with its own IsValid and Errors.
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Own Course Over Ground:"),

                control: new Entry 
                {
                    Style = smEntryStyle,
                    Placeholder = "Own Course over Ground"
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.OwnCourseOverGround)}.{isValidString}"))
                    .Bind(Entry.TextProperty, path:$"{nameof(viewModel.OwnCourseOverGround)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.OwnCourseOverGround)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path:$"{nameof(viewModel.OwnCourseOverGround)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
            );
        }

        // own SOG
        private FormControlLayout CreateOwnSogFormControlLayout()
        {
            // Own speed over ground. It follows the same entry pattern, bound to
            // OwnSpeedOverGround.
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Own Speed Over Ground:"),
                control: new Entry
                {
                    Style = smEntryStyle,
                    Placeholder = "Own Speed over Ground"
                }
                    .Behaviors(CreateListOfEntryBehaviors($"{nameof(viewModel.OwnSpeedOverGround)}.{isValidString}"))
                    .Bind(Entry.TextProperty, path:$"{nameof(viewModel.OwnSpeedOverGround)}.{valueString}"),
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.OwnSpeedOverGround)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path:$"{nameof(viewModel.OwnSpeedOverGround)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
            );
        }

        /// <summary>
        /// MaximumDate is bound to CurrentDay, so no date after it can be picked. The date passes
        /// through dateOnlyConverter on its way to and from SelectedDate.Value. The display format
        /// follows the current culture; en-US, for example, uses "M/d/yyyy".
        /// </summary>
        private FormControlLayout CreateDateFormControlLayout()
        {
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Date:"),
                control: new DatePicker
                    {
                        Style = smDatePickerStyle,
                        Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
                    }
                    .Bind(DatePicker.MaximumDateProperty, path:$"{nameof(viewModel.CurrentDay)}")
                    .Bind(DatePicker.DateProperty, path:$"{nameof(viewModel.SelectedDate)}.{valueString}", converter: dateOnlyConverter),
                spacing: 5
            );
        }

        /// <summary>
        /// The time picker shows times in the culture's short pattern ("h:mm tt" in en-US) and
        /// converts through timeOnlyConverter. Its row shares the IsCpaAndTcpaVisible flag with the
        /// computed label rows.
        /// </summary>
        private FormControlLayout CreateTimeFormControlLayout()
        {
            // the FormControl encolses the time labels and pickers, in a StackLayout which will have its visibility bound to a property in the Viewmodel
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text:"Time:"),
                control: new TimePicker
                {
                    Style = smTimePickerStyle,
                    Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern
                }
                    .Bind(TimePicker.TimeProperty, path: $"{nameof(viewModel.SelectedTime)}.{valueString}", converter: timeOnlyConverter),
                spacing: 5
            )
            .Bind(IsVisibleProperty, path:nameof(viewModel.IsCpaAndTcpaVisible));
        }

        /// <summary>
        /// Builds a read-only row for a computed value. For example, labelText "CPA to Asset" and
        /// pathToProperty "CpaToAsset" give the heading "CPA to Asset:" and bind the label to
        /// "CpaToAsset.Value". All four rows built this way (distance, bearing, CPA and TCPA) show
        /// or hide together through IsCpaAndTcpaVisible.
        /// </summary>
        private FormControlLayout CreateLabelFormControlLayout(string labelText, string pathToProperty)
        {
            // the FormControl encolses the  labels and pickers, in a StackLayout which will be bound to visibility, 
            // the visibility property to which this StackLayout is bound to will be based on the value of a method or property in the viewmodel
            return new FormControlLayout
            (
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text: labelText +":"),
                control: new Label
                {
                    Style = smLabelStyle
                }
                    .Bind(Label.TextProperty, path:$"{pathToProperty}.{valueString}"),
                spacing: 5
            )
            .Bind(IsVisibleProperty, path:nameof(viewModel.IsCpaAndTcpaVisible));
        }

        // type of vessel
        private FormControlLayout CreateTypeOfVesselFormControlLayout()
        {
            // Vessel type is chosen from the description list. SelectedIndex binds two-way to
            // SelectedTypeOfVessel.BindableValue, so the position of each entry in
            // GetDescriptionList must match the value the view model expects. The picker is an
            // InvalidOptionPicker given the message "Please select a Value", and changing the
            // selection runs ValidateCommand.
            return new FormControlLayout(
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text: "Type of Vessel:"),
                control: new InvalidOptionPicker<TypeOfVessel>(invalidOptionMessage: "Please select a Value")
                {
                    Style = smPickerStyle,  
                    ItemsSource = TypeOfVesselExtensions.GetDescriptionList()
                }
                    .Behaviors(CreateListOfPickerBehaviors($"{nameof(viewModel.SelectedTypeOfVessel)}.{isValidString}"))
                    .Bind(Picker.SelectedIndexProperty, path: $"{nameof(viewModel.SelectedTypeOfVessel)}.{bindableValue}", mode: BindingMode.TwoWay)
            ,new Label
            {
                Style = smErrorLabelStyle,
            }
                .Bind(Label.TextProperty, path: $"{nameof(viewModel.SelectedTypeOfVessel)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.SelectedTypeOfVessel)}.{isValidString}", converter: inverseBoolConverter),
                spacing : 5
            );
        }

        // threat rating
        private FormControlLayout CreateThreatRatingFormControlLayout() 
        {
            // Threat rating works like the vessel type picker. Indexes into
            // ThreatRatingExtensions.GetDescriptionList bind two-way to
            // SelectedThreatRating.BindableValue, and errors show in the label below.
            return new FormControlLayout(
                lable: new Label
                {
                    Style = smBoldLabelStyle
                }.Text(text: "Threat Rating:"),
                control: new InvalidOptionPicker<ThreatRating>(invalidOptionMessage: "Please select a Value")
                {
                    Style = smPickerStyle,
                    ItemsSource = ThreatRatingExtensions.GetDescriptionList()
                }
                    .Behaviors(CreateListOfPickerBehaviors($"{nameof(viewModel.SelectedThreatRating)}.{isValidString}"))
                    .Bind(Picker.SelectedIndexProperty, path: $"{nameof(viewModel.SelectedThreatRating)}.{bindableValue}", mode: BindingMode.TwoWay)
            ,new Label
            {
                Style = smErrorLabelStyle,
            }
                .Bind(Label.TextProperty, path:$"{nameof(viewModel.SelectedThreatRating)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.SelectedThreatRating)}.{isValidString}", converter: inverseBoolConverter),
                spacing: 5
                );
        }

        // vessel position coordinates
        /// <summary>
        /// Create the layout and content view required for the user to add the vessel position
        /// Including validation and error messages
        /// </summary>
        /// <returns> a ContentView containing the layout for editing coordinates </returns>
        private ContentView CreateCoordinateContentView()
        {
            // One coordinates view holds two positions. Its Vessel* properties carry the own
            // position and its Latitude and Longitude properties carry the target's position. The
            // view is titled "Target Vessel".
            CoordinatesContentView coordinatesContentView =
                new CoordinatesContentView("Target Vessel");
            
            // The own latitude and longitude feed the view's vessel position fields through
            // OwnLatitude.Value and OwnLongitude.Value.
            coordinatesContentView
                .Bind(CoordinatesContentView.VesselLatitudeProperty, path: $"{nameof(viewModel.OwnLatitude)}.{valueString}");

            coordinatesContentView
                .Bind(CoordinatesContentView.VesselLongitudeProperty, path: $"{nameof(viewModel.OwnLongitude)}.{valueString}");

            // The own-position part can only be edited while CanOwnPositionBeChanged is true.
            coordinatesContentView
               .VesselPosition
               .Bind(IsEnabledProperty, path: $"{nameof(viewModel.CanOwnPositionBeChanged)}");

            // The Pressed event runs SetOwnPositionCommand. This command instance is read from
            // viewModel once, when the form is built, and is not bound by path.
            coordinatesContentView
                .SetVesselPositionButton.Behaviors(new EventToCommandBehavior
                {
                    EventName = nameof(Microsoft.Maui.Controls.Button.Pressed),
                    Command = viewModel.SetOwnPositionCommand
                });

            // The target latitude binds to TargetLatitude.Value. Its error label is added next, so
            // errors appear under the coordinate inputs.
            coordinatesContentView
               .Bind(CoordinatesContentView.LatitudeProperty, path: $"{nameof(viewModel.TargetLatitude)}.{valueString}");

            // Children.Add appends to the end of ContentLayout. Because of the order of these
            // calls, the latitude error label sits above the longitude error label, and both come
            // after the existing children.
            coordinatesContentView.ContentLayout.Children.Add(
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path: $"{nameof(viewModel.TargetLatitude)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.TargetLatitude)}.{isValidString}", converter: inverseBoolConverter)
            );

            // Each PositionChanged event from the coordinates view runs ValidateCommand, so edits
            // to latitude or longitude refresh their IsValid and Errors like the text fields do.
            coordinatesContentView.Behaviors(new EventToCommandBehavior
            {
                EventName = nameof(CoordinatesContentView.PositionChanged),
                Command = viewModel.ValidateCommand
            });

            // The target longitude binds to TargetLongitude.Value, next to the latitude binding
            // above.
            coordinatesContentView
               .Bind(CoordinatesContentView.LongitudeProperty, path: $"{nameof(viewModel.TargetLongitude)}.{valueString}");

            // The longitude error label follows the same pattern as the latitude one: it shows the
            // first error and appears only while TargetLongitude.IsValid is false.
            coordinatesContentView.ContentLayout.Children.Add(
                new Label
                {
                    Style = smErrorLabelStyle,
                }
                .Bind(Label.TextProperty, path: $"{nameof(viewModel.TargetLongitude)}.{errorString}", converter: firstValidationErrorConverter)
                .Bind(IsVisibleProperty, path: $"{nameof(viewModel.TargetLongitude)}.{isValidString}", converter: inverseBoolConverter)
            );

            // The button's Command is also bound by path to SetOwnPositionCommand and resolves
            // through the binding context.
            coordinatesContentView.SetVesselPositionButton
                .BindCommand(nameof(viewModel.SetOwnPositionCommand));

            return coordinatesContentView;
        }

        #endregion

        #region behaviors

        /// <summary>
        /// Returns two behaviors for an Editor. One binds EditorValidationBehavior.IsValid to the
        /// given path, for example "Description.IsValid". The other runs ValidateCommand on every
        /// TextChanged, so validation follows each keystroke. Each call creates new behavior
        /// instances for the control it is attached to.
        /// </summary>
        private Behavior[] CreateListOfEditorBehaviors(string bindingPath)
        {
            return new Behavior[]
            {
                new EditorValidationBehavior()
                .Bind(EditorValidationBehavior.IsValidProperty, path: bindingPath),

                new EventToCommandBehavior
                {
                    EventName = nameof(Microsoft.Maui.Controls.Editor.TextChanged),
                    Command = viewModel.ValidateCommand
                }
            };
        }

        /// <summary>
        /// The entry version of the editor behaviors. It binds EntryLineValidationBehaviour.IsValid
        /// to a path such as "VesselName.IsValid" and runs ValidateCommand on each TextChanged.
        /// </summary>
        private Behavior[] CreateListOfEntryBehaviors(string bindingPath)
        {
            return new Behavior[]
            {
                new EntryLineValidationBehaviour()
                .Bind(EntryLineValidationBehaviour.IsValidProperty, path: bindingPath),

                new EventToCommandBehavior
                {
                    EventName = nameof(Microsoft.Maui.Controls.Entry.TextChanged),
                    Command = viewModel.ValidateCommand
                }
            };
        }

        /// <summary>
        /// Pickers get only the command behavior. Their error display comes from the error label
        /// bound to IsValid and Errors next to each picker.
        /// </summary>
        private Behavior[] CreateListOfPickerBehaviors(string bindingPath)
        {
            return new Behavior[]
            {
                new EventToCommandBehavior
                {
                    // SelectedIndexChanged fires whenever SelectedIndex changes, whether the user
                    // picks an item or the two-way binding sets the index, and ValidateCommand
                    // runs each time.
                    EventName = nameof(Microsoft.Maui.Controls.Picker.SelectedIndexChanged),
                    Command = viewModel.ValidateCommand
                }
            };
        }

        #endregion



    }
}
