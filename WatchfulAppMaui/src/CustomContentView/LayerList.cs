/*
 * Shows a scrollable, padded list with one LayerListItem per map layer, in collection order.
 * Initialize rebuilds the whole list, and a null collection leaves the current rows as they are.
 */
using Mapsui.Layers;
using WatchfulAppMaui.Helpers;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.CustomContentView;

public class LayerList : ContentView
{

    private VerticalStackLayout _verticalStackLayout;
    public LayerList()
    {
        _verticalStackLayout = new VerticalStackLayout() 
        {
            Style = ApplicationWrapper.TryGetStyle("themedVerticalStackLayoutStyle")
        }.Paddings(10, 5, 10, 5);

        Content = new ScrollView()
        {
            Content = _verticalStackLayout
        }; 
    }

    public void Initialize(LayerCollection? layers)
    {
        if (layers == null)
            return;

        _verticalStackLayout.Children.Clear();

        foreach (ILayer layer in layers)
        {
            // Layer is assigned last, so change events raised while the name, checkbox and slider
            // start values are set find Layer null and write nothing back.
            var layerListItem = new LayerListItem()
            {
                LayerName = layer.Name,
                Enabled = layer.Enabled,
                LayerOpacity = layer.Opacity,
                Layer = layer
            };

            _verticalStackLayout.Children.Add(layerListItem);
        }
    }
}
