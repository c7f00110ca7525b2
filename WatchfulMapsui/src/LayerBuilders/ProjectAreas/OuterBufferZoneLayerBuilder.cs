/*
 * Builds the outer buffer zone layer. ProjectingProvider reprojects its provider's polygons to
 * EPSG:3857, and they are drawn with an orange edge and an amber fill.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class OuterBufferZoneLayerBuilder
    {
        public static ILayer Create(OuterBufferZoneProvider outerBufferZoneProvider)
        {
            return new Layer("Outer Buffer Zones")
            {
                DataSource = new ProjectingProvider(outerBufferZoneProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// The fill is red 255, green 200, blue 0, about 24 percent opaque (60 / 255 ≈ 0.235).
        /// </summary>
        private static IStyle CreateStyle()
        {
            // An amber fill at alpha 60 of 255, so the chart shows through.
            return new VectorStyle
            {
                Outline = new Pen { Color = Color.Orange, Width = 1 },
                Fill = new Brush { Color = Color.FromArgb(60, 255, 200, 0) }
            };
        }
    }
}
