/*
 * Creates the playback layer, disabled at first, which draws the provider's points in EPSG:3857 as
 * shrunken red symbols.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;

namespace WatchfulMapsui.LayerBuilders
{
    public class PlaybackLayerBuilder
    {
        public const string LayerName = "Playback";
        public static ILayer Create(IProvider provider)
        {
            // Colour arguments are red, green, blue, alpha: alpha 192 of 255 makes the red about
            // three quarters opaque.
            return new WatchfulMemoryLayer(LayerName)
            {
                DataSource = new ProjectingProvider(provider) { CRS = "EPSG:3857" },
                Style = new SymbolStyle { Fill = new Brush { Color = new Color(255, 40, 40, 192) }, SymbolScale = 0.6 },
                Enabled = false
            };
        }
    }
}
