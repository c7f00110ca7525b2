using Mapsui.Widgets;

namespace WatchfulMapsui.Widgets;

/// <summary>
/// A coloured box on the map, placed by its alignment and margins; OwnVesselWidgetSkiaRenderer
/// draws it.
/// </summary>
public class OwnVesselWidget : BaseWidget
{
    public Mapsui.Styles.Color Color { get; set; } = Mapsui.Styles.Color.Blue;
    public double MarginX { get; set; }
    public double MarginY { get; set; }
}
