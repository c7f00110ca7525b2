/*
 * Builds the cable map layer, reprojecting the cable provider's features to EPSG:3857 through
 * ProjectingProvider and styling them as orange lines.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class CableLayerBuilder
    {
        public static ILayer Create(CableProvider cableProvider)
        {
            return new Layer("Cables")
            {
                DataSource = new ProjectingProvider(cableProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// Outline matches Line so cables stored as polygons draw in the same orange, and Fill is
        /// null so nothing is painted inside.
        /// </summary>
        private static IStyle CreateStyle()
        {
            // Cables are solid orange lines.
            return new VectorStyle
            {
                Line = new Pen { Color = Color.DarkOrange, Width = 2 },
                Outline = new Pen { Color = Color.DarkOrange, Width = 2 },
                Fill = null
            };
        }
    }
}
