/*
 * Shows a communication read-only: each field is a caption label over a value label bound to
 * "<property>.Value" on the view model, and the Edit button binds to EditCommand by name. The two
 * enum fields go through converters that call each enum's GetDescription to produce text. The
 * description, date and time labels bind without a converter. All builders are static and hold no
 * state, so the converters are created anew each time the content is built.
 */
using CommunityToolkit.Maui.Markup;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulAppMaui.Validations;
using WatchfulModels.Enums;


namespace WatchfulAppMaui.CustomContentView.MapPopups.Communication;

public class CommunicationViewPopup : MapPopup
{
    private readonly SelectedCommunicationViewModel viewModel;

    public CommunicationViewPopup(SelectedCommunicationViewModel viewModel)
        : base(viewModel)
    {
        this.viewModel = viewModel;

        ContentView mainContent = CreateMainContentView();
        // Passes only the content and the edit button to CreateMapPopupLayout, unlike the edit
        // popup, which also supplies a delete button.
        Button editButton = new Button { Text = "Edit" }.BindCommand("EditCommand");
        Content = CreateMapPopupLayout(mainContent, editButton);
    }
    private static ContentView CreateMainContentView()
    {
        return new ContentView
        {
            Content = CreateWeatherEventPopupContent()
        };
    }

    private static View CreateWeatherEventPopupContent()
    {
        Style boldLabelStyle = Helpers.ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        Style labelStyle = Helpers.ApplicationWrapper.TryGetStyle("smLabelStyle");

        // Converter
        BindingEnumToStringConverter<CommunicationType> communicationTypeConverter = new BindingEnumToStringConverter<CommunicationType>(CommunicationTypeExtensions.GetDescription);
        BindingEnumToStringConverter<CallType> callTypeConverter = new BindingEnumToStringConverter<CallType>(CallTypeExtensions.GetDescription);

        return new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Spacing = 15,
            }.FillVertical()
                .Invoke(stack =>
                {
                    // Rows appear in the order added here, which matches the field order of the
                    // edit form.
                    stack.Children.Add(CreateFormControlLayout(boldLabelStyle, labelStyle, "Communication Type", nameof(SelectedCommunicationViewModel.SelectedCommunicationType), communicationTypeConverter));
                    stack.Children.Add(CreateFormControlLayout(boldLabelStyle, labelStyle, "Call Type", nameof(SelectedCommunicationViewModel.SelectedCallType), callTypeConverter));
                    stack.Children.Add(CreateFormControlLayout(boldLabelStyle, labelStyle, "Description", nameof(SelectedCommunicationViewModel.Description)));
                    stack.Children.Add(CreateFormControlLayout(boldLabelStyle, labelStyle, "Date", nameof(SelectedCommunicationViewModel.SelectedDate)));
                    stack.Children.Add(CreateFormControlLayout(boldLabelStyle, labelStyle, "Time", nameof(SelectedCommunicationViewModel.SelectedTime)));
                })
        };
    }

    /// <summary>
    /// property names the view-model member, and the path always ends in ".Value", so each property
    /// used here must expose a Value member.
    /// </summary>
    private static FormControlLayout CreateFormControlLayout(Style keyStyle, Style valueStyle, string label, string property, IValueConverter? converter = null)
    {
        string valueString = nameof(ValidatableObject<object>.Value);

        Label keyLabel = new Label { Style = keyStyle, Text = label };
        Label valueLabel = new Label { Style = valueStyle }.Bind(Label.TextProperty, $"{property}.{valueString}", converter: converter);

        return new FormControlLayout(keyLabel, valueLabel, null, StackOrientation.Vertical, 5);
    }
}
