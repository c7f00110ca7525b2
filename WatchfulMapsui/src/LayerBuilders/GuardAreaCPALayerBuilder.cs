/*
 * Builds the "Guard Area CPA's" layer in EPSG:3857, drawing CPA points and lines in a colour taken
 * from the vessel attached to each feature: red when that vessel is in alarm, green otherwise.
 * Each feature must carry a "type" of CPAPoint or CPALine.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using WatchfulMapsui.Providers;

namespace WatchfulMapsui.LayerBuilders;

public class GuardAreaCPALayerBuilder
{
    public static ILayer Create(GuardAreaCPAProvider guardAreaCPAProvider)
    {
        return new Layer("Guard Area CPA's")
        {
            DataSource = new ProjectingProvider(guardAreaCPAProvider) { CRS = "EPSG:3857" },
            Style = CreateStyle()
        };
    }
    
    private static IStyle CreateStyle()
    {        
        return new ThemeStyle(f =>
        {
            var type = f["type"];
            // If "vessel" is missing or not a Vessel, the null-conditional gives null, the
            // comparison is false and the colour falls back to green.
            var alarmState = (f["vessel"] as WatchfulModels.Vessel)?.AlarmState == (int)WatchfulModels.AlarmState.ALARM ? Color.Red : Color.Green;
            switch (type as string)
            {
                case "CPAPoint":
                    return new SymbolStyle
                    {
                        SymbolScale = 0.4,
                        Fill = new Brush(alarmState)
                    };
                case "CPALine":
                    return new VectorStyle
                    {
                        Line = new Pen(alarmState, 4) { PenStrokeCap = Mapsui.Styles.PenStrokeCap.Round }
                    };
            }
            // Any other or missing "type" throws during rendering.
            throw new System.ArgumentException("Wrong type of feature.");
        });
    }
}
