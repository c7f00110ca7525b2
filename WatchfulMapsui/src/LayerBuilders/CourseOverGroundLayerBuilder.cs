/*
 * Builds the "COG" layer. Every feature from the course-over-ground provider is reprojected to
 * EPSG:3857 and drawn with one fixed style, a blue round-capped line of width 3, with no theming
 * per feature.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders;

public class CourseOverGroundLayerBuilder
{
    public static ILayer Create(CourseOverGroundProvider courseOverGroundProvider)
    {
        return new Layer("COG")
        {
            DataSource = new ProjectingProvider(courseOverGroundProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle()
        };
    }

    private static IStyle CreateStyle()
    {
        return new VectorStyle
        {
            Line = new Pen(Color.Blue, 3) { PenStrokeCap = Mapsui.Styles.PenStrokeCap.Round }
        };
    }
}
