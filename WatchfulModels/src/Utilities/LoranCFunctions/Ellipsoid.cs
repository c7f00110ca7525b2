using Silk.NET.Maths;

namespace WatchfulModels.Utilities.LoranCFunctions;

/// <summary>
/// An ellipsoid of revolution, with its axes in metres.
/// </summary>
public class Ellipsoid
{
    private readonly double semiMajorAxis;
    private readonly double semiMinorAxis;

    public Ellipsoid(double semiMajorAxis, double semiMinorAxis)
    {
        this.semiMajorAxis = semiMajorAxis;
        this.semiMinorAxis = semiMinorAxis;
    }

    /// <summary>
    /// Earth-centred coordinates of a geodetic latitude and longitude on the surface.
    /// </summary>
    private Vector3D<double> ToCartesian(double latitude, double longitude)
    {
        var lat = latitude * Math.PI / 180;
        var lon = longitude * Math.PI / 180;
        var e2 = 1 - semiMinorAxis * semiMinorAxis / (semiMajorAxis * semiMajorAxis);
        var n = semiMajorAxis / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));

        return new Vector3D<double>(n * Math.Cos(lat) * Math.Cos(lon),
                                    n * Math.Cos(lat) * Math.Sin(lon),
                                    n * (1 - e2) * Math.Sin(lat));
    }

    /// <summary>
    /// Where the ray from the centre along direction meets the surface.
    /// </summary>
    private Vector3D<double> ToSurface(Vector3D<double> direction)
    {
        var a2 = semiMajorAxis * semiMajorAxis;
        var b2 = semiMinorAxis * semiMinorAxis;
        var t = 1 / Math.Sqrt((direction.X * direction.X + direction.Y * direction.Y) / a2 + direction.Z * direction.Z / b2);

        return direction * t;
    }

    /// <summary>
    /// Length in metres of the arc cut from the surface by the plane through the centre and both
    /// points, summed over steps chords.
    /// </summary>
    public double GetDistanceToStation(double stationLatitude, double stationLongitude, double latitude, double longitude, int steps)
    {
        var from = ToCartesian(stationLatitude, stationLongitude);
        var to = ToCartesian(latitude, longitude);

        // Equal points, or points on opposite sides of the centre, fix no plane.
        if (!new WPlane(Vector3D<double>.Zero, from, to).IsValid)
            return Vector3D.Distance(from, to) < 1e-6 ? 0 : Math.PI * semiMajorAxis;

        var distance = 0.0;
        var previous = from;
        for (var i = 1; i <= steps; i++)
        {
            var fraction = (double)i / steps;
            var next = ToSurface(from * (1 - fraction) + to * fraction);
            distance += Vector3D.Distance(previous, next);
            previous = next;
        }

        return distance;
    }
}
