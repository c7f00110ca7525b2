/*
 * Creates the scaled vessel layer. It reprojects the provider's features to EPSG:3857 and picks
 * each feature's style from the Vessel stored in its "vessel" attribute.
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
    public class ScaledVesselLayerBuilder
    {
        public static ILayer Create(ScaledVesselProvider scaledVesselProvider)
        {
            return new Layer("Scaled Vessels")
            {
                DataSource = new ProjectingProvider(scaledVesselProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        private static IStyle CreateStyle()
        {
            return new ThemeStyle(f =>
            {
                // The as cast yields null when the attribute is missing or holds another type, and
                // such features fall through to the empty default style.
                var vessel = f["vessel"] as Vessel;

                if (vessel != null)
                {
                    // A red outline marks a vessel whose true heading equals its missing-value
                    // marker; any other vessel gets a black outline.
                    var vertex = vessel.TrueHeading == vessel.TrueHeadingMissingValue() ? Color.Red : Color.Black;
                    return new VectorStyle
                    {
                        Outline = new Pen { Color = vertex, Width = 0.8, PenStrokeCap = PenStrokeCap.Round },
                        Fill = new Brush { Color = Color.FromString(vessel.GetVesselTypeColour()) },
                    };
                }

                return new VectorStyle();
            });
        }
    }
}
