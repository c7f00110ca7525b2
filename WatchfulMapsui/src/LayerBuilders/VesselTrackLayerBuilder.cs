/*
 * Creates the track layer, disabled at first, which draws the provider's points in EPSG:3857 as
 * small translucent symbols. LayerName is the public name it carries.
 */
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulModels;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders
{
    public class VesselTrackLayerBuilder
    {
        public const string LayerName = "Track";
        public static ILayer Create(VesselTrackProvider vesselTrackProvider)
        {
            return new WatchfulMemoryLayer(LayerName)
            {
                DataSource = new ProjectingProvider(vesselTrackProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
                Enabled = false
            };
        }

        private static IStyle CreateStyle()
        {
            // Black at alpha 128 of 255 is half transparent, and SymbolScale 0.4 draws each symbol
            // at 40 percent of its default size.
            return new SymbolStyle { Fill = new Brush { Color = new Color(0, 0, 0, 128) }, SymbolScale = 0.4 };
        }
    }
}
