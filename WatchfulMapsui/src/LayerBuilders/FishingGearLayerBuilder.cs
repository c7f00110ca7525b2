/*
 * Builds the "Fishing Gear" layer, drawing each Watchful feature as a fishing-gear SVG icon at
 * quarter scale, reprojected to EPSG:3857. On the main map, gear whose timestamp falls outside the
 * filter service's date range is faded; other maps show every item at full opacity.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using Mapsui.Utilities;
using WatchfulModels.Utilities;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulMapsui.Managers;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders;

public class FishingGearLayerBuilder
{
    public static ILayer Create(IProvider fishingGearProvider, MapEntityFiltersService mapEntityFiltersService, bool isForMainMap = true)
    {
        return new Layer("Fishing Gear")
        {
            DataSource = new ProjectingProvider(fishingGearProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle(mapEntityFiltersService, isForMainMap),
        };
    }

    private static IStyle CreateStyle(MapEntityFiltersService mapEntityFiltersService, bool isForMainMap)
    {
        // Loaded once per style and captured by the theme, so all features share the same icon id.
        var svgId = SvgHelper.LoadSvgId(typeof(FishingGearLayerBuilder), "Resources.Images.fishingGear.svg");
        return new ThemeStyle((f) =>
        {
            if (f is IWatchfulFeature wf)
            {
                // The entity must be a FishingGear; any other entity type makes the cast throw.
                var fgc = (WatchfulModels.FishingGear)wf.Entity;
                float opacity = 1.0f;
                // Example: on the main map, gear dated outside the selected range gets opacity
                // 0.3; with isForMainMap false it stays 1.0 whatever its date.
                if (isForMainMap)
                {
                    opacity = mapEntityFiltersService.IsInDateRange(fgc.DateTime) ? opacity : .3f;
                }
                return new ImageStyle
                {
                    Opacity = opacity,
                    Image = svgId,
                    SymbolScale = 0.25,
                    RelativeOffset = new RelativeOffset(0, .5),

                };
            }
            else
            {
                return new Mapsui.Styles.VectorStyle();
            }
        });
    }
}
