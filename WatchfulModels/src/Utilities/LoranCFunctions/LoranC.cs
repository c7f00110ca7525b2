/*
 * Converts a position into Loran-C time differences for one chain, measured on an ellipsoid with
 * the WGS-84 semi-axes.
 */
using Mapsui.Extensions;
using Microsoft.Extensions.Configuration;
using Mapsui.Layers;
using Silk.NET.Maths;

namespace WatchfulModels.Utilities.LoranCFunctions;

public class LoranC
{
    public static GroupRepetitionInterval LatLongtoLoranC(double latitude, double longitude, GroupRepetitionInterval chain )
    {
        Ellipsoid e = new Ellipsoid(6378137, 6356752.3142);

        // Calculate distance to master
        double masterTimeInSeconds = chain.Stations.Where(s => s.IsMaster).Select(s => s).First().GetTimeToLatLon(e, latitude, longitude);
        
        // Calculate distance to each station and set time in seconds
        foreach (LoranStation station in chain.Stations)
        {
            if (!station.IsMaster)
            {
                double stationTimeInSeconds = station.GetTimeToLatLon(e, latitude, longitude);
                // Each secondary gets its arrival time minus the master's, times one million,
                // which is microseconds because station times are in seconds. The chain's own
                // station objects are changed and then returned.
                station.TimeInSeconds = (stationTimeInSeconds - masterTimeInSeconds) * 1000000;
            }
        }

        return chain;
    }
}
