/*
 * Creates the vessel history layer from the provider, reprojected to EPSG:3857. CreateStyle
 * returns a VectorStyle with no settings, so features are drawn in Mapsui's default vector look.
 */
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Layers;
using Mapsui.Styles;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders
{
    public class VesselHistoryLayerBuilder
    {
        public static ILayer Create(VesselHistoryProvider vesselHistoryProvider)
        {
            return new Layer("Vessel History")
            {
                DataSource = new ProjectingProvider(vesselHistoryProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        private static IStyle CreateStyle()
        {
            return new VectorStyle();
        }
    }
}
