/*
 * Creates the own-vessel map layer. The provider's features are reprojected to spherical Mercator
 * (EPSG:3857) and all drawn with one fixed look: a thin solid blue outline over the fill colour
 * held by VesselTypeColour.OwnVesselVdoChecked.
 */
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders
{
    public class OwnVesselLayerBuilder
    {
        public static ILayer Create(OwnVesselProvider ownVesselProvider)
        {
            return new Layer("Own Vessel")
            {
                DataSource = new ProjectingProvider(ownVesselProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        private static IStyle CreateStyle()
        {
            // The theme ignores the feature and builds a new style on each call, so every feature
            // looks the same.
            return new ThemeStyle(f =>
            new VectorStyle
            {
                Outline = new Pen { Color = Color.Blue, Width = 1, PenStrokeCap = PenStrokeCap.Butt, PenStyle = PenStyle.Solid },
                Fill = new Brush { Color = Color.FromString(WatchfulModels.VesselTypeColour.OwnVesselVdoChecked.Rgba) },
            });
        }
    }
}
