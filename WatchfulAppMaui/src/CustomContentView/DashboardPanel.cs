/*
 * Builds a fixed 200 by 200 bordered card for one dashboard view model and sets that model as
 * BindingContext, so every string binding below resolves against it. The title and description are
 * copied once at construction. Status and warning text, border colour, enabled state and the busy
 * indicator follow the model through bindings. The View button runs GoToPageCommand, whose
 * IsRunning state both shows the spinner and turns the button off while the command runs.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels.DashboardPanelViewModels;

namespace WatchfulAppMaui.CustomContentView;

public class DashboardPanel : ContentView
{
    public DashboardPanel(BasePanelViewModel viewModel)
    {
        WidthRequest = 200;
        HeightRequest = 200;
        BindingContext = viewModel;

        // The grid gives the text all the space above a 35-unit row that holds the button. The
        // spinner shares row 0 and uses a 100-unit top margin so it sits below the text.
        Content = new Border
        {
            Style = ApplicationWrapper.TryGetStyle("themedBorderStyle"),
            WidthRequest = 200,
            HeightRequest = 200,
            StrokeThickness = 2,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = 10,
            },
            Content = new Grid
            {
                WidthRequest = 200,
                RowDefinitions =
                {
                    new(GridLength.Star),
                    new(35)
                },
                Children =
                {
                    new VerticalStackLayout
                    {
                        Padding = 10,
                        Children =
                        {
                            new Label{Text = viewModel.PanelTitle, FontAttributes = FontAttributes.Italic }.CenterHorizontal(),
                            new Label{Text = viewModel.PanelDescription, FontSize = 10 },
                            new Label{FontSize = 8}.Bind(Label.TextProperty, nameof(viewModel.StatusText)).Bottom().TextBottom(),
                            new Label{FontSize = 8}.Bind(Label.TextProperty, nameof(viewModel.WarningText)).Bottom().TextBottom()
                        }
                    }.Row(0),

                    new VerticalStackLayout
                    {
                        Padding = 10,
                        Children =
                        {
                            new ActivityIndicator().Center().Bind(
                                ActivityIndicator.IsRunningProperty,
                                "GoToPageCommand.IsRunning")
                        }
                    }
                    .Row(0)
                    .Margins(0, 100, 0, 0)
                    .Bind(
                        IsVisibleProperty,
                        "GoToPageCommand.IsRunning"),

                    new Button
                    {
                        Text = "View",
                        WidthRequest = 200
                    }
                    .Row(1)
                    .BindCommand(nameof(viewModel.GoToPageCommand))
                    .Bind(
                        IsEnabledProperty,
                        "GoToPageCommand.IsRunning",
                        converter: new InvertedBoolConverter())
                }
            }
        }
        .Bind(
            Border.StrokeProperty, nameof(viewModel.BackgroundColor))
        .Bind(
            IsEnabledProperty, nameof(viewModel.IsPanelEnabled));
    }
}
