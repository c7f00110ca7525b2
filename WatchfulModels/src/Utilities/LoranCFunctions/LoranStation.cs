/*
 * One Loran-C transmitter, with its position, designation and emission delay. It models the signal
 * travel time to a position as a primary free-space term plus a secondary correction, plus the
 * emission delay for secondaries.
 */
using Silk.NET.Maths;

namespace WatchfulModels.Utilities.LoranCFunctions;


public class LoranStation
{
    public string? _designation;
    public string? _name;
    public double _latitude;
    public double _longitude;
    public double _emissionDelay;

    public LoranStation()
    {
        _name = "";
        _designation = "";
    }

    public bool IsMaster { get; set; }
    public double TimeInSeconds { get; set; }
    
    public double GetDistanceToCoordinates(Ellipsoid ellipsoid, double OwnLatitude,
        double OwnLongitude)
    {
        return ellipsoid.GetDistanceToStation(_latitude, _longitude, OwnLatitude, OwnLongitude, 10000);
    }

    /// <summary>
    /// Example for 300000 m: primary ≈ 1.00103e-3 s and secondary ≈ 3.685e-7 s.
    /// </summary>
    public double GetTimeToLatLon(Ellipsoid ellipsoid, double OwnLatitude, double OwnLongitude)
    {
        double distanceToCoordinates = GetDistanceToCoordinates(ellipsoid, OwnLatitude, OwnLongitude);
        
        if (IsMaster)
        {
            return GetPrimaryFactor(distanceToCoordinates) + GetSecondaryFactor(distanceToCoordinates);
        }
        

        return GetPrimaryFactor(distanceToCoordinates) + GetSecondaryFactor(distanceToCoordinates) + _emissionDelay;
    }

    private static double GetPrimaryFactor(double distance)
    {
        double atmosphericRefractionAirIndex = 1.000338;
        double speedOfLight = 299792458;

        // Distance over the speed of light in m/s, times the air refraction index, so a distance
        // in meters gives seconds.
        return atmosphericRefractionAirIndex * distance / speedOfLight;
    }

    private static double GetSecondaryFactor(double distance)
    {
        double secondaryFactorVariation = 0.0;

        // Two fitted forms split at 188866. A zero distance skips the reciprocal term, and the
        // 1e-9 factor turns nanoseconds into seconds.
        if (distance < 188866)
        {
            secondaryFactorVariation = (distance == 0) ? secondaryFactorVariation : (0.00112462 * distance + 821543 / distance);
            return (-11.42 + secondaryFactorVariation) * 1e-9;
        }

        secondaryFactorVariation = (distance == 0) ? secondaryFactorVariation : (0.00215477 * distance + 38897093 / distance);
        return (-407.58 + secondaryFactorVariation) * 1e-9;
    }
}
