/*
 * Builds the "Guard Area Distance's" layer in EPSG:3857, drawing every feature as a round-capped
 * line of width 4.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders;

public class GuardAreaDistanceLayerBuilder
{
    public static ILayer Create(GuardAreaDistanceProvider guardAreaDistanceProvider)
    {
        return new Layer("Guard Area Distance's")
        {
            DataSource = new ProjectingProvider(guardAreaDistanceProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle()
        };
    }
    
    private static IStyle CreateStyle()
    {   
        return new ThemeStyle(f =>
        {
            var type = f["type"];
            // Red when the feature's "vessel" is a Vessel in alarm; yellow otherwise, including
            // when "vessel" is absent or not a Vessel.
            var alarmState = (f["vessel"] as WatchfulModels.Vessel)?.AlarmState == (int)WatchfulModels.AlarmState.ALARM ? Color.Red : Color.Yellow;
            return new VectorStyle
            {
                Line = new Pen(alarmState, 4) { PenStrokeCap = Mapsui.Styles.PenStrokeCap.Round }
            };
        });
    }
}
