/*
 * Names which of a position's two coordinates, latitude or longitude, is meant.
 */
namespace WatchfulModels.Utilities;

public enum LatOrLon
{
    Lat,
    Lon
}
