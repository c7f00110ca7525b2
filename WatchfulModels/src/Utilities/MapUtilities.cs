/*
 * Gives the square world extent of the spherical Mercator projection in metres, as a Mapsui
 * rectangle spanning ±20037508.342789 on both axes.
 */
using Mapsui;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Point = NetTopologySuite.Geometries.Point;

namespace WatchfulModels.Utilities
{
    /// <summary>
    /// https://github.com/Mapsui/Mapsui
    /// </summary>
    public class MapUtilities
    {
        public static MRect GetFullExtentOfSphericalMercator()
        {
            return new MRect(-20037508.342789, -20037508.342789, 20037508.342789, 20037508.342789);
        }

        
    }
}
