/*
 * Estimates when and where a moving vessel reaches a guard geometry. GetActiveAreaCPA first
 * rejects positions inside a polygon and missing or zero motion. It then asks
 * FindGuardAreaClosestPoint for either the point where the course line meets the area or the
 * vertex nearest that line, projects the vessel's offset onto its velocity to get minutes to
 * arrival, and measures the gap with DistGreatCircle. Negative Time values are status codes, not
 * durations. The private helpers compute plane, Mercator and spherical distances and bearings.
 */
using Mapsui;
using Microsoft.Extensions.Configuration;
using NetTopologySuite.Geometries;

namespace WatchfulModels.Utilities.CPAFunctions;

public class GuardAreaCPAFunctions
{

    /// <summary>
    /// Status codes written to Time. A real arrival time is in minutes and never negative, so these
    /// codes cannot be mistaken for one.
    /// </summary>
    public const int TARGET_MOVING_AWAY = -1;
    public const int LACK_OF_MOVEMENT = -2;
    public const int INSIDE_GEOMETRY = -3;
    
    

    private const double HALFPI = Math.PI / 2;
    private const double PI = Math.PI;
    private const double TWOPI = Math.PI * 2;
    private const double DEGREE = 1.0 / 57.295779513082320876798154814105;
    private const double RADIAN = 57.295779513082320876798154814105;
    private const double WGSinvf = 298.257223563;
    private const double WGS84_semimajor_axis_meters = 6378137.0;
    private const double DTOL = 0.000000000001;
    private const double MERI_TOL = 0.000000001;

    
    public static WatchfulModels.CPA.GuardAreaCPA GetActiveAreaCPA(Geometry geometry, double longitude, double latitude,
        double distanceToProjectArea, double speedOverGround = 0.0, double courseOverGround = 0.0)
    {
        WatchfulModels.CPA.GuardAreaCPA GuardAreaCPA = new WatchfulModels.CPA.GuardAreaCPA();

        if (geometry is Polygon p)
        {
            if (p.Contains(new Point(longitude, latitude)))
            {
                GuardAreaCPA.Time = INSIDE_GEOMETRY;
                GuardAreaCPA.Distance = 0.0;
                GuardAreaCPA.Valid = false;
                return GuardAreaCPA;
            }
        }

        var course = courseOverGround;

        // A course of exactly 360 gets special handling: only a near-zero speed continues, with
        // course 0, and any other speed ends as LACK_OF_MOVEMENT.
        if (courseOverGround == 360.0)
        {
            if (speedOverGround > 102.2) // speed > 99 knots
            {
                GuardAreaCPA.Time = LACK_OF_MOVEMENT;
                GuardAreaCPA.Distance = 0.0;
                GuardAreaCPA.Valid = false;
                return GuardAreaCPA;
            }
            else if (speedOverGround < 0.01)
            {
                course = 0.0;
            }
            else
            {
                GuardAreaCPA.Time = LACK_OF_MOVEMENT;
                GuardAreaCPA.Distance = 0.0;
                GuardAreaCPA.Valid = false;
                return GuardAreaCPA;
            }
        }

        double pxx = 0.0;
        double pmy = speedOverGround * 1852.0;

        // pxx is always zero, so this rejects any speed whose value times 1852 is below 1e-6,
        // negative speeds included.
        if (pxx < 0.000001 && pmy < 0.000001)
        {
            GuardAreaCPA.Time = LACK_OF_MOVEMENT;
            GuardAreaCPA.Distance = 0.0;
            GuardAreaCPA.Valid = false;
            return GuardAreaCPA;
        }


        FindGuardAreaClosestPoint(geometry, latitude, longitude, courseOverGround, out var guardAreaClosestPoint,
            out var targetVessel);


        // Degree offsets become meters at 60 minutes per degree and 1852 m per minute. The east
        // offset is then scaled by the cosine of the area point's latitude.
        double pdx = (longitude - guardAreaClosestPoint.X) * 60.0 * 1852.0;
        double pdy = (latitude - guardAreaClosestPoint.Y) * 60.0 * 1852.0;

        double pxr = pdx * Math.Cos(guardAreaClosestPoint.Y * PI / 180.0);
        double pmr = pdy;

        double u = Math.Cos(HALFPI);
        double v = Math.Sin(HALFPI);
        // cos(90° − course) equals sin(course), and with pxx zero, (pu, pv) is the negated
        // velocity in meters per hour.
        double sinCourse = Math.Cos((90.0 - course) * PI / 180);
        double cosCourse = Math.Sin((90.0 - course) * PI / 180);

        double pu = pxx * u - pmy * sinCourse;
        double pv = pxx * v - pmy * cosCourse;
        double pr = pu * pu + pv * pv;

        double pt;

        if (Math.Abs(pr) < 0.000001)
        {
            pt = 0.0;
        }
        else
        {
            // Projects the offset onto the velocity, giving the hours until the vessel is abeam
            // the area point. Example: 1852 m south of it on course 0 at speed 10 gives pv =
            // −18520, pr = 18520², pt = 0.1 h and Time = 6 min. Course 180 gives −0.1 h and
            // TARGET_MOVING_AWAY.
            pt = (pu * pxr + pv * pmr) / pr;
        }

        double p3 = pt * 60.0;
        GuardAreaCPA.Time = p3 < 0.0 ? TARGET_MOVING_AWAY : p3;
        // The distance is in nautical miles and runs from the area point to the projected vessel
        // point, not from the current position.
        GuardAreaCPA.Distance = DistGreatCircle(guardAreaClosestPoint.Y, guardAreaClosestPoint.X, targetVessel.Y, targetVessel.X);
        GuardAreaCPA.X = targetVessel.X;
        GuardAreaCPA.Y = targetVessel.Y;
        GuardAreaCPA.GuardAreaCPAX = guardAreaClosestPoint.X;
        GuardAreaCPA.GuardAreaCPAY = guardAreaClosestPoint.Y;
        GuardAreaCPA.Valid = true;
        
        // The numbers are still returned, but the result is flagged invalid when arrival is past
        // 60 minutes, distanceToProjectArea exceeds 6, or speed is below 0.2.
        if (GuardAreaCPA.Time < 0.0 || GuardAreaCPA.Time > 60.0 || distanceToProjectArea > 6.0 ||
            speedOverGround < 0.2)
        {
            GuardAreaCPA.Valid = false;
        }

        return GuardAreaCPA;
    }

    /// <summary>
    /// For each vertex, draws a course line from the vessel as long as the vessel-to-vertex
    /// distance. The first line that touches the geometry gives the intersection as both outputs
    /// and ends the search. Otherwise the vertex with the smallest cross-track distance wins, and
    /// the target point is placed along the course at that vertex's along-track distance. A null or
    /// empty geometry leaves both outputs at (0, 0).
    /// </summary>
    private static void FindGuardAreaClosestPoint(Geometry geometry, double latitude, double longitude,
        double courseOverGround, out MPoint closestPoint, out MPoint targetVesselPoint)
    {
        double distance = -1;
        double bearing = -1;
        bool intersect = false;
        closestPoint = new MPoint(0.0, 0.0);
        targetVesselPoint = new MPoint(0.0, 0.0);


        if (geometry != null)
        {
            NetTopologySuite.Geometries.Coordinate[] coords = geometry.Coordinates;
            Dictionary<double, GuardAreaPointDistance> boundaryPointAngles = new Dictionary<double, GuardAreaPointDistance>();


            foreach (var coord in coords)
            {
                DistanceBearingMercator(coord.Y, coord.X, latitude, longitude, ref bearing, ref distance);

                // The result is read as [latitude, longitude], so index 1 becomes X.
                double[] p1 = Geographic.FindPointAtDistanceFrom(latitude, longitude, courseOverGround,
                    distance, "N");

                LineString LineString1 = new LineString(new[]
                {
                    new NetTopologySuite.Geometries.Coordinate(longitude, latitude),
                    new NetTopologySuite.Geometries.Coordinate(p1[1], p1[0])
                });


                if (geometry.Intersects(LineString1))
                {
                    NetTopologySuite.Geometries.Coordinate intersectionPoint = geometry.Intersection(LineString1).Coordinate;
                    closestPoint = new MPoint(intersectionPoint.X, intersectionPoint.Y);
                    targetVesselPoint = closestPoint;
                    intersect = true;
                    break;
                }

                
                // Both angles get the same 90° shift, so their difference changes only by
                // multiples of 360°, and the sine and tangent below are unaffected.
                double convertedBearing = BearingToDegrees(bearing);
                double CogBearing = BearingToDegrees(courseOverGround);

                double alpha = Math.Abs(convertedBearing - CogBearing);


                // Cross-track distance of the vertex from the course line. Example: a vertex 2
                // away at alpha 30° gives a = 1 and an along-track distance of 1 / tan 30° ≈
                // 1.732.
                double a = distance * Math.Sin(alpha / 180 * PI);


                // Keyed by cross-track distance, so TryAdd drops a vertex whose distance equals an
                // earlier one's.
                boundaryPointAngles.TryAdd(Math.Abs(a),
                    new GuardAreaPointDistance(new MPoint(coord.X, coord.Y), alpha, a));
            }

            if (!intersect)
            {
                // find the closest point
                // Returns NaN if no min value found
                var min = boundaryPointAngles.Keys.DefaultIfEmpty(double.NaN).Min();

                GuardAreaPointDistance nearestBoundaryPoint;

                if (Double.IsNaN(min))
                {
                    return;
                }

                nearestBoundaryPoint = boundaryPointAngles[min];
                closestPoint = nearestBoundaryPoint.GuardAreaPoint;

                // Along-track distance to the spot abeam the chosen vertex; the absolute value is
                // used when projecting along the course.
                double ownShipPointDistance = nearestBoundaryPoint.Distance /
                    Math.Tan(nearestBoundaryPoint.Angle / 180 * PI);

                double[] p2 =
                    Geographic.FindPointAtDistanceFrom(latitude, longitude, courseOverGround,
                        Math.Abs(ownShipPointDistance), "N");

                targetVesselPoint = new MPoint(p2[1], p2[0]);
            }
        }
    }

    /// <summary>
    /// Subtracts 90° and wraps once, so an input from 0 to 360 stays in 0 to 360; for example 45
    /// becomes 315.
    /// </summary>
    private static double BearingToDegrees(double brg)
    {
        double degrees = brg - 90;

        if (degrees < 0)
        {
            degrees += 360;
        }
        else if (degrees > 360)
        {
            degrees -= 360;
        }

        return degrees;
    }

    /// <summary>
    /// Returns nautical miles. Below 10 the loxodrome value is used directly. Beyond that, a
    /// haversine-form spherical formula on the WGS-84 semi-major axis gives the central angle
    /// acos(1 − 2F), which is multiplied by the radius and divided by 1852.
    /// </summary>
    private static double DistGreatCircle(double slat, double slon, double dlat, double dlon)
    {
        double F;

        var dist = DistLoxodrome(slat, slon, dlat, dlon);
        if (dist < 10.0)
        {
            return dist;
        }

        double glat1 = slat * DEGREE;
        double glon1 = slon * DEGREE;
        double glat2 = dlat * DEGREE;
        double glon2 = dlon * DEGREE;

        double a = WGS84_semimajor_axis_meters;

        double R1 = glat1;
        double R2 = glat2;
        double mlat = 0.5 * (R1 + R2);
        double dlat1 = 0.5 * (R2 - R1);
        double dlon1 = AdjLon(glon2 - glon1);
        double dlon2 = 0.5 * dlon1;

        if (Math.Abs(dlon1) < DTOL && Math.Abs(dlat1) < DTOL)
        {
            return 0.0;
        }


        double slat2 = Math.Sin(dlon2);
        double slat1 = Math.Sin(mlat);
        double clat2 = Math.Cos(dlat1);
        double slat22 = Math.Sin(dlat1);

        F = slat22 * slat22 + (clat2 * clat2 - slat1 * slat1) * slat2 * slat2;

        double brg1 = Math.Acos(1 - F - F);
        dist = a * brg1 / 1852;

        return dist;
    }

    /// <summary>
    /// Wraps radians into −π to π. Example: 4 + π = 7.142, minus 2π·floor(7.142 / 2π) gives 0.858,
    /// and minus π gives −2.283, which equals 4 − 2π.
    /// </summary>
    private static double AdjLon(double lon)
    {
        if (Math.Abs(lon) <= PI)
        {
            return (lon);
        }

        lon = lon + PI;
        lon = lon - TWOPI * Math.Floor(lon / TWOPI);
        lon = lon - PI;
        return (lon);
    }


    /// <summary>
    /// Degree differences times 60 give nautical miles, with the longitude difference scaled by the
    /// cosine of the mean latitude.
    /// </summary>
    private static double DistLoxodrome(double slat, double slon, double dlat, double dlon)
    {
        return 60.0 * Math.Sqrt(Math.Pow(slat - dlat, 2.0) + Math.Pow((slon - dlon) * Math.Cos((slat + dlat) / 2.0 * DEGREE), 2));
    }

    /// <summary>
    /// Bearing and distance from (lat0, lon0) to (lat1, lon1); callers pass the vessel as point 0.
    /// brg and dist are written only when their incoming value is nonzero, so callers seed them
    /// with −1.
    /// </summary>
    private static void DistanceBearingMercator(double lat1, double lon1, double lat0, double lon0, ref double brg,
        ref double dist)
    {
        double lat_mid = (lat0 + lat1) / 2.0 * DEGREE;
        double dlat = lat1 - lat0;
        double dlon = lon1 - lon0;

        if (dlon < -180)
        {
            dlon += 360;
        }

        if (dlon > 180)
        {
            dlon -= 360;
        }

        double dist_nm;
        double brg_rad;

        if (dlon == 0)
        {
            brg_rad = 0;
        }
        else if (Math.Abs(dlat) != 0)
        {
            brg_rad = Math.Atan(dlon * Math.Cos(lat_mid) / dlat);
        }
        else
        {
            brg_rad = HALFPI;
        }

        // This is a plane distance in degrees. Beyond 0.01745 degrees, bearing and distance are
        // recomputed from Mercator meridional parts in minutes.
        dist_nm = Math.Sqrt(Math.Pow(dlat, 2.0) + Math.Pow(dlon * Math.Cos(lat_mid), 2.0));
        if (dist_nm > 0.01745)
        {
            double x;
            double y;
            if (dlat != 0)
            {
                x = 60 * 180 / Math.PI * Math.Log(Math.Tan(Math.PI / 4.0 + lat0 * DEGREE / 2.0));
                y = 60 * 180 / Math.PI * Math.Log(Math.Tan(Math.PI / 4.0 + lat1 * DEGREE / 2.0));
                brg_rad = Math.Atan(dlon * 60 / (y - x));
                // On a rhumb line, distance is the latitude change divided by the cosine of the
                // bearing. Example: 1° due north gives bearing 0 and distance 1, which is returned
                // as 60.
                dist_nm = Math.Abs(dlat / Math.Cos(brg_rad));
            }
            else
            {
                brg_rad = HALFPI;
            }
        }

        // The arctangent gives only 0 to 90°, so the signs pick the quadrant: north-west becomes
        // 360° minus it, south-east 180° minus it, and south-west 180° plus it.
        brg_rad = Math.Abs(brg_rad);
        if (lat1 > lat0)
        {
            if (dlon < 0)
            {
                brg_rad = TWOPI - brg_rad;
            }
        }
        else
        {
            if (dlon > 0)
            {
                brg_rad = PI - brg_rad;
            }
            else
            {
                brg_rad = PI + brg_rad;
            }
        }

        if (brg != 0)
        {
            brg = brg_rad * RADIAN;
        }

        if (dist != 0)
        {
            dist = dist_nm * 60.0;
        }
    }
}

/// <summary>
/// A candidate vertex with its angle off the course and its cross-track distance.
/// </summary>
public readonly record struct GuardAreaPointDistance(Mapsui.MPoint GuardAreaPoint, double Angle, double Distance);
