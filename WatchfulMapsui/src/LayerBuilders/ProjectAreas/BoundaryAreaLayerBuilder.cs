/*
 * Builds the boundary-area map layer. ProjectingProvider reprojects the provider's features to
 * EPSG:3857, web Mercator, and they are drawn with the black unfilled style below.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class BoundaryAreaLayerBuilder
    {
        public static ILayer Create(BoundaryAreaProvider boundaryAreaProvider)
        {
            return new Layer("Boundary Areas")
            {
                DataSource = new ProjectingProvider(boundaryAreaProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// Line and Outline are both black, so the boundary looks the same whether it arrives as
        /// line strings or as polygon edges.
        /// </summary>
        private static IStyle CreateStyle()
        {
            // The boundary is an unfilled black line, so the chart inside stays readable.
            return new VectorStyle
            {
                Line = new Pen { Color = Color.Black, Width = 2 },
                Outline = new Pen { Color = Color.Black, Width = 2 },
                Fill = null
            };
        }
    }
}
