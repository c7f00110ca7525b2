/*
 * Builds the map layer that draws own-vessel CPA features, reprojected to EPSG:3857, in one purple
 * colour. A theme picks a point symbol or a line style from each feature's "type" field, so the
 * provider must tag every feature with one of the two recognised values.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders;

public class CPALayerBuilder
{
    public static ILayer Create(CPAProvider cpaProvider)
    {
        return new Layer("Own Vessel CPA's")
        {
            DataSource = new ProjectingProvider(cpaProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle()
        };
    }

    private static IStyle CreateStyle()
    {        
        // Fully opaque (alpha 255) and shared by the point fill and the line pen, so both parts of
        // a CPA match.
        var purple = Color.FromArgb(255, 120, 60, 200);
        return new ThemeStyle(f =>
        {
            switch (f["type"] as string)
            {
                case "CPAPoint":
                    return new SymbolStyle
                    {
                        SymbolScale = 0.4,
                        Fill = new Brush(purple)
                    };
                case "CPALine":
                    return new VectorStyle
                    {
                        Line = new Pen(purple, 4) { PenStrokeCap = Mapsui.Styles.PenStrokeCap.Round }
                    };
            }
            // Reached when "type" is missing or unrecognised, so any other feature makes rendering
            // throw instead of being skipped.
            throw new System.ArgumentException("Wrong type of feature.");
        });
    }
}
