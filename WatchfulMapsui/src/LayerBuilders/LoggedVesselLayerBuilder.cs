/*
 * Builds the "Logged Vessels" layer in EPSG:3857. Every Watchful feature is drawn as a default
 * symbol with a black outline of width 1 and the logged-vessel colour, and any other feature gets
 * a default vector style.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulModels;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulModels.Utilities;
using WatchfulMapsui.Resources;

namespace WatchfulMapsui.LayerBuilders;

public class LoggedVesselLayerBuilder
{
    public static ILayer Create(IProvider vesselProvider, MapEntityFiltersService mapEntityFiltersService)
    {
        return new Layer("Logged Vessels")
        {
            DataSource = new ProjectingProvider(vesselProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle(mapEntityFiltersService),
        };
    }

    private static IStyle CreateStyle(MapEntityFiltersService mapEntityFiltersService)
    {
        return new ThemeStyle((f) =>
        {
            if(f is IWatchfulFeature wf)
            {
                // The entity must be a LoggedVessel; any other entity type makes the cast throw.
                var v = (LoggedVessel)wf.Entity;
                var tmp = new SymbolStyle();
                tmp.Outline = new Pen(Color.Black, 1);
                // All logged vessels share one colour, parsed from the Rgba string of
                // VesselTypeColour.LoggedVessel.
                tmp.Fill = new Brush { Color = Color.FromString(WatchfulModels.VesselTypeColour.LoggedVessel.Rgba) };
                return tmp;
            }
            else
            {
                return new Mapsui.Styles.VectorStyle();
            }
        });
    }
}
