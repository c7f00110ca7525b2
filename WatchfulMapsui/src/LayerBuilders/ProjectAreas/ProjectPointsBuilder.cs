/*
 * Builds the project points layer, reprojecting the provider's features to EPSG:3857 through
 * ProjectingProvider and drawing them with a purple edge and a purple fill.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class ProjectPointsBuilder
    {
        public static ILayer Create(ProjectPointsProvider projectPointsProvider)
        {
            return new Layer("Project Points")
            {
                DataSource = new ProjectingProvider(projectPointsProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// Fill alpha 80 of 255 is about 31 percent opaque, a little stronger than the 60 the
        /// buffer zone layers use.
        /// </summary>
        private static IStyle CreateStyle()
        {
            // Each point is drawn as its buffer polygon in translucent purple.
            return new VectorStyle
            {
                Outline = new Pen { Color = Color.Purple, Width = 1 },
                Fill = new Brush { Color = Color.FromArgb(80, 128, 0, 128) }
            };
        }
    }
}
