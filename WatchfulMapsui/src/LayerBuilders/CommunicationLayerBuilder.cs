/*
 * Builds the "Communications" layer in EPSG:3857, where each Watchful feature is drawn as a
 * communication SVG icon over a transparent fill and any other feature gets a default vector
 * style. The theme computes the style per feature, so the icon lookup and the style objects are
 * recreated on every evaluation.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Utilities;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulMapsui.Resources;

namespace WatchfulMapsui.LayerBuilders;

public class CommunicationLayerBuilder
{
    public static ILayer Create(Providers.CommunicationProvider communicationProvider, MapEntityFiltersService mapEntityFiltersService)
    {
        return new Layer("Communications")
        {
            DataSource = new ProjectingProvider(communicationProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle(mapEntityFiltersService),
        };
    }

    private static IStyle CreateStyle(MapEntityFiltersService mapEntityFiltersService)
    {
        return new Mapsui.Styles.Thematics.ThemeStyle((f) =>
        {
            if (f is IWatchfulFeature wf)
            {
                // The entity must be a Communication; any other entity type makes the cast throw
                // during rendering.
                var wea= (WatchfulModels.Communication)wf.Entity;
                // Runs inside the theme function, so this lookup repeats for each feature every
                // time it is styled.
                var svgId = SvgHelper.LoadSvgId(typeof(CommunicationLayerBuilder), "Resources.Images.communication.svg");
                // The vector style is drawn first, then the icon at 60% scale, centred on the
                // feature by the relative offset (0, 0).
                return new Mapsui.Styles.StyleCollection
                {
                    Styles =
                    {
                        new VectorStyle
                        {
                            // No outline, so only the fill from
                            // RgbaString.TransparentSolidBackground sits under the icon.
                            Outline = null,
                            Fill = new Brush { Color = Color.FromString(RgbaString.TransparentSolidBackground) }
                        },
                        new ImageStyle
                        {
                            Image = svgId,
                            SymbolScale = .6,
                            RelativeOffset = new RelativeOffset(0,0)
                        }
                    }
                };
            }
            else
            {
                return new Mapsui.Styles.VectorStyle();
            }
        });
    }
}
