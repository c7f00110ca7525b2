/*
 * Creates the main vessel layer. Features from the provider are reprojected to EPSG:3857, and a
 * theme style picks each one's look from the Vessel it carries. The own vessel gets a blue outline
 * and the VesselTypeColour.InvalidOwnVessel fill; other vessels use their type colour.
 */
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulMapsui.Features;
using WatchfulMapsui.Providers;
using WatchfulModels;

namespace WatchfulMapsui.LayerBuilders
{
    public class VesselLayerBuilder
    {
        public static ILayer Create(VesselProvider vesselProvider)
        {
            return new Layer("Vessels")
            {
                DataSource = new ProjectingProvider(vesselProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        private static IStyle CreateStyle()
        {
            return new ThemeStyle(f =>
            {
                // Features that are not IWatchfulFeature get the empty default style.
                // IWatchfulFeature features are cast straight to Vessel, so this layer expects
                // only vessel entities.
                if (f is IWatchfulFeature feature)
                {
                    var vessel = (Vessel)feature.Entity;

                    // Other vessels get a red outline when the true heading equals its
                    // missing-value marker and a white one otherwise, with their type colour as
                    // the fill.
                    var result = vessel.IsOwnVessel
                        ? new VectorStyle
                        {
                            Outline = new Pen { Color = Color.Blue, Width = 1, PenStrokeCap = PenStrokeCap.Butt, PenStyle = PenStyle.Solid },
                            Fill = new Brush { Color = Color.FromString(VesselTypeColour.InvalidOwnVessel.Rgba) },
                        }
                    : new VectorStyle
                    {
                        Outline = new Pen { Color = vessel.TrueHeading == vessel.TrueHeadingMissingValue() ? Color.Red : Color.White, Width = 0.8, PenStrokeCap = PenStrokeCap.Round },
                        Fill = new Brush { Color = Color.FromString(vessel.GetVesselTypeColour()) },
                    };
                    return result;
                }
                return new VectorStyle();
            });
        }
    }
}
