/*
 * Builds the inner buffer zone layer. ProjectingProvider reprojects the provider's polygons to
 * EPSG:3857, and they are drawn with a thin red edge over a translucent red fill.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class InnerBufferZoneLayerBuilder
    {
        public static ILayer Create(InnerBufferZoneProvider innerBufferZoneProvider)
        {
            return new Layer("Inner Buffer Zones")
            {
                DataSource = new ProjectingProvider(innerBufferZoneProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// Alpha 60 gives about 24 percent opacity, since 60 / 255 ≈ 0.235.
        /// </summary>
        private static IStyle CreateStyle()
        {
            // A red fill at alpha 60 of 255, drawn above the outer zone.
            return new VectorStyle
            {
                Outline = new Pen { Color = Color.Red, Width = 1 },
                Fill = new Brush { Color = Color.FromArgb(60, 255, 0, 0) }
            };
        }
    }
}
