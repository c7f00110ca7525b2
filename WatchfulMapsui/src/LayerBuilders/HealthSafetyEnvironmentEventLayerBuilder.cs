/*
 * Builds the "H.S.E. Events" layer in EPSG:3857. Each Watchful feature is drawn as an HSE SVG icon
 * at 60% scale, centred, over a transparent fill, while any other feature gets a default vector
 * style. The theme runs per feature, so the icon lookup and both style objects are rebuilt on
 * every evaluation.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using Mapsui.Utilities;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulMapsui.Providers;
using WatchfulMapsui.Resources;

namespace WatchfulMapsui.LayerBuilders;

public class HealthSafetyEnvironmentEventLayerBuilder
{
    public static ILayer Create(HealthSafetyEnvironmentEventProvider healthSafetyEnvironmentEventProvider, MapEntityFiltersService mapEntityFiltersService)
    {
        return new Layer("H.S.E. Events")
        {
            DataSource = new ProjectingProvider(healthSafetyEnvironmentEventProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle(mapEntityFiltersService),
        };
    }

    private static IStyle CreateStyle(MapEntityFiltersService mapEntityFiltersService)
    {
        return new ThemeStyle((f) =>
        {
            if (f is IWatchfulFeature wf)
            {
                // The entity must be a HealthSafetyEnvironmentEvent; any other entity type makes
                // the cast throw while the map renders.
                var hse = (WatchfulModels.HealthSafetyEnvironmentEvent)wf.Entity;
                // Looked up inside the theme, so it repeats for each feature, whereas the
                // fishing-gear builder loads its icon once per style.
                var svgId = SvgHelper.LoadSvgId(typeof(HealthSafetyEnvironmentEventLayerBuilder), "Resources.Images.hse.svg");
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
                        },                     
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
