/*
 * Builds a horizontal strip of filter chips from the view model's ActiveFilters, each chip a
 * bordered description label with a close button. CreateFiltersLayout wires the collection view to
 * the view model, and CreateTemplate is called by the DataTemplate for each item shown. Each close
 * button sends its own filter item to the view model's DeactivateFilterCommand.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.Logging;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;

namespace WatchfulAppMaui.Views
{
    public class MapEntityFiltersBuilder
    {
        public static FlexLayout CreateFiltersLayout(ILogger logger, MapEntityFiltersViewModel mapEntityFiltersViewModel)
        {
            var collectionView = new CollectionView()
            {
                BindingContext = mapEntityFiltersViewModel,
                ItemTemplate = new DataTemplate(CreateTemplate),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                { 
                    ItemSpacing = 2
                },
                ItemsSource = mapEntityFiltersViewModel.ActiveFilters
            };

            var flexLayout = new FlexLayout();
            flexLayout.Children.Add(collectionView);
            return flexLayout;
        }

        private static Border CreateTemplate()
        {
            // Looked up again each time a chip is created, because this method runs once for each
            // templated item.
            var smLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");

            var containerBorder = new Border()
            {
                Padding = new Thickness(5, 0),
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(5)
                },
                Stroke = Colors.Silver,
            };
            var grid = new Grid()
            {
                ColumnSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(1, GridUnitType.Auto))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(20)
                },
                Children =
                {
                    new Label() { Style = smLabelStyle }.Bind(Label.TextProperty, "Description").Column(0).Center(),
                    new ImageButton()
                    {
                        Padding = 7,
                        BackgroundColor = Colors.Transparent,
                        WidthRequest = 32,
                        HeightRequest = 32,
                        Aspect = Aspect.AspectFit,
                        Source = "close_svgrepo_com.png"
                    }
                    .BindCommand(
                        "DeactivateFilterCommand", 
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MapEntityFiltersViewModel), 1),
                        parameterPath: ".") 
                    .Column(1)
                    .Center()
                    .Bind(ImageButton.CommandParameterProperty, ".")
                }
            };
            containerBorder.Content = grid;
            return containerBorder;
        }

    }
}
