/*
 * Wraps any provider in an EPSG:3857 layer under a name the caller chooses, styled by a theme that
 * returns null for every feature. A separate overload builds a callout balloon with a bold gray
 * title for a given name.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;

namespace WatchfulMapsui.LayerBuilders;

public static class CalloutLayerBuilder
{
    public static ILayer Create(IProvider provider, string layerName)
    {
        return new Layer(layerName)
        {
            DataSource = new ProjectingProvider(provider) { CRS = "EPSG:3857" },
            Style = CreateCalloutStyle(),
        };
    }

    private static ThemeStyle CreateCalloutStyle()
    {
        // The per-feature function ignores its feature and returns null in all cases.
        return new ThemeStyle(f =>
        {
            return null;
        });
    }

    private static CalloutStyle CreateCalloutStyle(string name)
    {
        // Title width is capped at 250, balloon corners are rounded with radius 10, and the
        // balloon is offset vertically by 30% of the default symbol height.
        return new CalloutStyle
        {
            Title = name,
            TitleFont = { FontFamily = null, Size = 12, Italic = false, Bold = true },
            TitleFontColor = Color.Gray,
            MaxWidth = 250,
            BalloonDefinition = new CalloutBalloonDefinition { RectRadius = 10,
            ShadowWidth = 4 },
            Enabled = true,
            Offset = new Offset(0, SymbolStyle.DefaultHeight * 0.3)
        };
    }
}
