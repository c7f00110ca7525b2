/*
 * Builds the project selection page in code with CommunityToolkit Markup, with ProjectViewModel as
 * the binding context that every child binds to. A two-column grid holds two overlapping left-hand
 * panels. One holds the client, project and active-area pickers, shown when IsLoggedIn is true.
 * The other holds a login notice, shown through the injected converter applied to IsLoggedIn. The
 * right-hand column shows content counts above a refresh button. The binding path
 * "RefreshCommand.IsRunning" is used throughout to disable or hide controls and show an activity
 * indicator while a refresh is in progress.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Markup.LeftToRight;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.ViewModels;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.Views;

public class ProjectPage : FooterPage
{
    /// <summary>
    /// Injected rather than created here; it is read only by CreateLoggedOutStackLayout to turn
    /// IsLoggedIn into the notice's visibility.
    /// </summary>
    readonly BindingInverseBooleanConverter bindingInverseBooleanConverter;

    /// <summary>
    /// Built with nameof so renaming the view-model property breaks the build, whereas the literal
    /// "RefreshCommand.IsRunning" paths elsewhere in this class would only fail silently at
    /// runtime.
    /// </summary>
    const string refreshCommand = nameof(ProjectViewModel.RefreshCommand);

    public ProjectPage(ProjectViewModel projectViewModel, BindingInverseBooleanConverter bindingInverseBooleanConverter)
    {
        // Must be assigned before Content is built below, because CreateLoggedOutStackLayout reads
        // this field; moving it after the Grid would bind with a null converter.
        this.bindingInverseBooleanConverter = bindingInverseBooleanConverter;

        BindingContext = projectViewModel;
        // Rows are a fixed 200 units then the remaining space, and columns are 324 units then the
        // rest. The content and logged-out panels both span both rows of column 0 and rely on
        // their visibility bindings so that one does not sit over the other. The details panel
        // fills the 200-unit top row of column 1, and the refresh panel takes the row below.
        Content = new Grid
        {
            Padding = 20,
            RowDefinitions = Rows.Define(200, Star),
            ColumnDefinitions = Columns.Define(324, Star),
            Children =
            {
                CreateContentStackLayout()
                    .Row(0)
                    .Column(0)
                    .RowSpan(2),
                CreateLoggedOutStackLayout()
                    .Row(0)
                    .Column(0)
                    .RowSpan(2),
                CreateProjectDetailsStackLayout()
                    .Row(0)
                    .Column(1)
                    .Left(),
                CreateRefreshStackLayout()
                    .Row(1)
                    .Column(1)
                    .Left()
            }
        };
    }

    /// <summary>
    /// The panel appears only when IsClientAndProjectSelected is true. The button is enabled from
    /// the inverted IsRunning value, so it is disabled for as long as a refresh is running.
    /// </summary>
    private VerticalStackLayout CreateRefreshStackLayout()
    {
        return new VerticalStackLayout
        {
            Children =
            {
                new Button { WidthRequest = 200, Text = "Refresh Project Content" }
                    .BindCommand(refreshCommand)
                    .Bind(VisualElement.IsEnabledProperty, "RefreshCommand.IsRunning", converter: new InvertedBoolConverter())
                    .BindCommand(refreshCommand)
            }
        }
        .Bind(VisualElement.IsVisibleProperty, nameof(ProjectViewModel.IsClientAndProjectSelected));
    }

    /// <summary>
    /// Two stacked panels share this column: a spinner panel that is visible only while the refresh
    /// runs, and a panel of labels that each pair fixed text with a count property from the view
    /// model.
    /// </summary>
    private VerticalStackLayout CreateProjectDetailsStackLayout()
    {
        return new VerticalStackLayout
        {
            Spacing = 10,
            Children =
            {
                new VerticalStackLayout
                {
                    // Padding gives the spinner space in the otherwise empty top-right cell while
                    // the counts panel is hidden.
                    Padding = 50,
                    Children =
                    {
                        new ActivityIndicator()
                            .Bind(ActivityIndicator.IsRunningProperty, "RefreshCommand.IsRunning")
                    }
                }
                .Bind(VisualElement.IsVisibleProperty, "RefreshCommand.IsRunning")
                .Center(),
                new VerticalStackLayout
                {
                    Spacing = 10,
                    Children =
                    {
                        new Label()
                            .Text("Project Content:")
                            .Bold()
                            .FontSize(18),
                        new HorizontalStackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label()
                                    .Text("Guard Areas:"),
                                new Label()
                                    .Bind(Label.TextProperty, nameof(ProjectViewModel.GuardAreasCount))
                            }
                        },
                        new HorizontalStackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label()
                                    .Text("Boundary Areas:"),
                                new Label()
                                    .Bind(Label.TextProperty, nameof(ProjectViewModel.BoundaryAreasCount))
                            }
                        },
                        new HorizontalStackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label()
                                    .Text("Survey Lines:"),
                                new Label()
                                    .Bind(Label.TextProperty, nameof(ProjectViewModel.SurveyLinesCount))
                            }
                        },
                        new HorizontalStackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label()
                                    .Text("Project Points:"),
                                new Label()
                                    .Bind(Label.TextProperty, nameof(ProjectViewModel.ProjectPointsCount))
                            }
                        },
                        new HorizontalStackLayout
                        {
                            Spacing = 10,
                            Children =
                            {
                                new Label()
                                    .Text("Total number of Project Areas:"),
                                new Label()
                                    .Bind(Label.TextProperty, nameof(ProjectViewModel.TotalCount))
                            }
                        }
                    }
                }
                .Bind(VisualElement.IsVisibleProperty, nameof(ProjectViewModel.IsClientAndProjectSelected))
                .Bind(VisualElement.IsVisibleProperty, "RefreshCommand.IsRunning", converter: new InvertedBoolConverter())
                .Left()
            }
        };
    }

    /// <summary>
    /// Each picker shows its items through a named display path ("Value" or "AreaName") and writes
    /// the user's choice back to the view model with a two-way SelectedItem binding. Its enabled
    /// state comes from CreateEnabledWhenIdleBinding, so every picker is locked during a refresh
    /// even when its own flag is true. The Retry button's visibility is bound to
    /// RetryButtonEnabled, and the whole panel is shown only when IsLoggedIn is true.
    /// </summary>
    private VerticalStackLayout CreateContentStackLayout()
    {
        return new VerticalStackLayout
        {
            Spacing = 10,
            Children =
            {
                new Label()
                    .Text("Client:"),
                new Picker { Title = "Select a Client", ItemDisplayBinding = new Binding("Value") }
                    .Bind(Picker.ItemsSourceProperty, nameof(ProjectViewModel.ClientCollection))
                    .Bind(Picker.SelectedItemProperty, nameof(ProjectViewModel.SelectedClient), BindingMode.TwoWay)
                    .Invoke(picker => picker.SetBinding(VisualElement.IsEnabledProperty, CreateEnabledWhenIdleBinding(nameof(ProjectViewModel.ClientSelectionEnabled)))),
                new Label()
                    .Text("Project:"),
                new Picker { Title = "Select a Project", ItemDisplayBinding = new Binding("Value") }
                    .Bind(Picker.ItemsSourceProperty, nameof(ProjectViewModel.ProjectCollection))
                    .Bind(Picker.SelectedItemProperty, nameof(ProjectViewModel.SelectedProject), BindingMode.TwoWay)
                    .Invoke(picker => picker.SetBinding(VisualElement.IsEnabledProperty, CreateEnabledWhenIdleBinding(nameof(ProjectViewModel.ProjectSelectionEnabled)))),
                new Label()
                    .Text("Active Area:"),
                new Picker { Title = "Select the Active Area", ItemDisplayBinding = new Binding("AreaName") }
                    .Bind(Picker.ItemsSourceProperty, nameof(ProjectViewModel.ActivatableAreas))
                    .Bind(Picker.SelectedItemProperty, nameof(ProjectViewModel.ActiveArea), BindingMode.TwoWay)
                    .Invoke(picker => picker.SetBinding(VisualElement.IsEnabledProperty, CreateEnabledWhenIdleBinding(nameof(ProjectViewModel.ActiveAreaSelectionEnabled)))),
                new Button { Text = "Retry" }
                    .Bind(VisualElement.IsVisibleProperty, nameof(ProjectViewModel.RetryButtonEnabled))
                    .BindCommand(nameof(ProjectViewModel.RetryCommand))
            }
        }
        .Bind(VisualElement.IsVisibleProperty, nameof(ProjectViewModel.IsLoggedIn));
    }

    /// <summary>
    /// True only when the given view model flag is true and the refresh command is not running.
    /// </summary>
    private static MultiBinding CreateEnabledWhenIdleBinding(string enabledPath)
    {
        // VariableMultiValueConverter with ConditionType All yields true only when every input is
        // true. For example, ClientSelectionEnabled true with IsRunning true gives inputs true and
        // false, so the picker is disabled. Once IsRunning turns false, the result is true. The
        // method is static because it uses no instance state, and a new MultiBinding is returned
        // on each call because a binding is attached to a single target.
        return new MultiBinding
        {
            Bindings =
            {
                new Binding(enabledPath),
                new Binding("RefreshCommand.IsRunning", converter: new InvertedBoolConverter())
            },
            Converter = new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All }
        };
    }

    /// <summary>
    /// Shown in the same cell as the pickers panel. The one-way binding passes IsLoggedIn through
    /// the injected converter, so this notice is driven by the same flag that shows the pickers.
    /// </summary>
    private VerticalStackLayout CreateLoggedOutStackLayout()
    {
        return new VerticalStackLayout
        {
            Padding = 20,
            Children =
            {
                new Label()
                    .Text("Please login to access this Page.")
            }
        }
        .Bind(VisualElement.IsVisibleProperty, nameof(ProjectViewModel.IsLoggedIn), BindingMode.OneWay, bindingInverseBooleanConverter);
    }
}
