/*
 * Computes the closest point of approach between the own vessel and a target. GetVesselCPA
 * projects both positions onto a flat plane centred by the own vessel's FlatCoord. GetCPA then
 * solves the relative motion for the time of closest approach and both positions at that moment,
 * and XY2LatLon turns those positions back into longitude and latitude. FlatCoordInit builds the
 * centre that LatLon2XY and XY2LatLon share, so both must use the same FlatCoord.
 */
using Mapsui;

namespace WatchfulModels.Utilities.CPAFunctions;

public class TargetVesselCPAFunctions
{
    public static WatchfulModels.CPA.VesselCPA GetVesselCPA(OwnVessel OwnVessel, Vessel TargetVessel)
    {
        WatchfulModels.CPA.VesselCPA vesselCPA = new WatchfulModels.CPA.VesselCPA();

        // A zero own latitude skips the calculation and returns an invalid result.
        if (OwnVessel.Latitude != 0.0)
        {
            (double ownX, double ownY) ownVesselCoordinates =
                LatLon2XY(OwnVessel.FlatCoord, OwnVessel.Latitude, OwnVessel.Longitude);

            (double targetVesselX, double targetVesselY) targetVesselCoordinates = LatLon2XY(OwnVessel.FlatCoord,
                TargetVessel.Latitude, TargetVessel.Longitude);

            double distanceFromOwnToTarget = 0;
            double timeUntilClosestPosition = 0;
            
            bool validCPA;
            MPoint ownVesselPoint = new MPoint(0, 0);
            MPoint targetPoint = new MPoint(0, 0);

            
            GetCPA(OwnVessel, TargetVessel, OwnVessel.FlatCoord, ownVesselCoordinates, targetVesselCoordinates, out distanceFromOwnToTarget,
                ref timeUntilClosestPosition, out validCPA, ref ownVesselPoint, ref targetPoint);


            vesselCPA.Distance = distanceFromOwnToTarget;
            // A negative time means the closest approach has already passed, and it is reported as
            // −1.
            vesselCPA.Time = timeUntilClosestPosition < 0.0 ? -1 : timeUntilClosestPosition;
            vesselCPA.Valid = validCPA;
            vesselCPA.OwnVesselX = ownVesselPoint.X;
            vesselCPA.OwnVesselY = ownVesselPoint.Y;
            vesselCPA.X = targetPoint.X;
            vesselCPA.Y = targetPoint.Y;

            if (vesselCPA.IsNotDangerous || TargetVessel.SpeedOverGround < 0.2)
            {
                vesselCPA.Valid = false;
            }
        }
        else
        {
            vesselCPA.Valid = false;
        }

        return vesselCPA;
    }

    private static void GetCPA(OwnVessel OwnVessel, Vessel TargetVessel, WatchfulModels.CPA.FlatCoord flatcoord, (double, double) ownVessel,
        (double, double) targetVessel, out double distance, ref double time,
        out bool valid, ref MPoint ownVesselPoint, ref MPoint point)
    {
        // Converts knots to meters per second.
        double u = 1851.8518519 / 3600;
        double v = Math.PI / 180;
        double vx = OwnVessel.SpeedOverGround * u;
        double vy = TargetVessel.SpeedOverGround * u;
        double sinPt = Math.Sin(OwnVessel.CourseOverGround * v);
        double cosPt = Math.Cos(OwnVessel.CourseOverGround * v);
        double sinPt2 = Math.Sin(TargetVessel.CourseOverGround * v);
        double cosPt2 = Math.Cos(TargetVessel.CourseOverGround * v);
        double svx = sinPt * vx - sinPt2 * vy;
        double cvy = cosPt * vx - cosPt2 * vy;
        double dTmp = svx * svx + cvy * cvy;

        // A near-zero relative speed, as with equal course and speed, has no closest approach.
        // Time and both points stay as the caller passed them.
        if (dTmp < 1e-07)
        {
            distance = -1.0;
            distance = -1.0;
            valid = false;
            return;
        }

        // Relative position projected onto relative velocity, divided by its squared length, gives
        // seconds. Example: a target 3703.7 m north on course 180 at 10 knots and own vessel on
        // course 0 at 10 knots give cvy = 10.29, dTmp = 105.8, xt = 360 s and a time of 6 min.
        double xt = (svx * (targetVessel.Item1 - ownVessel.Item1) +
                     cvy * (targetVessel.Item2 - ownVessel.Item2)) / dTmp;

        double vtx = vx * xt;
        double vty = vy * xt;
        double ox = ownVessel.Item1 + sinPt * vtx;
        double oy = ownVessel.Item2 + cosPt * vtx;
        double tx = targetVessel.Item1 + sinPt2 * vty;
        double ty = targetVessel.Item2 + cosPt2 * vty;

        
        MPoint ownVesselPointTmp = XY2LatLon(flatcoord, ox, oy);

        MPoint targetVesselPointTmp = XY2LatLon(flatcoord, tx, ty);
        

        double dx = tx - ox;
        double dy = ty - oy;

        double dTmp2 = Math.Sqrt(dx * dx + dy * dy);

        // Converts meters to nautical miles and seconds to minutes, each rounded to two decimals.
        distance = Math.Round(dTmp2 / 1851.8518519, 2);
        time = Math.Round(xt / 60, 2);

        valid = true;
        ownVesselPoint = ownVesselPointTmp;
        point = targetVesselPointTmp;
    }


    /// <summary>
    /// Stores the centre in minutes, the cosine of its latitude, the meters per minute of longitude
    /// at that latitude, and the centre's meridional parts. An input of (0, 0) returns an unfilled
    /// FlatCoord.
    /// </summary>
    public static WatchfulModels.CPA.FlatCoord FlatCoordInit(double lat, double lon)
    {
        WatchfulModels.CPA.FlatCoord flatcoord = new WatchfulModels.CPA.FlatCoord();

        if (lat == 0.0 && lon == 0.0)
        {
            return flatcoord;
        }

        lat *= 60.0;
        lon *= 60.0;

        flatcoord.CentreLat = lat;
        flatcoord.CentreLon = lon;

        double dTmp = lat * 0.01666666666667 * Math.PI / 180.0;

        flatcoord.CentreCos = Math.Cos(dTmp);
        flatcoord.CosMileLength = 1851.8518519 * flatcoord.CentreCos;
        flatcoord.LatCentreBase = GetDLat(lat);

        return flatcoord;
    }


    /// <summary>
    /// Mercator meridional parts in minutes for a latitude in minutes. 10800 minutes is 180° and
    /// 2700 is 45°, so this is ln tan(45° + φ/2); GetDY inverts it.
    /// </summary>
    private static double GetDLat(double lat)
    {
        return Math.Log(Math.Tan((lat * 0.5 + 2700.0) * Math.PI / 10800.0)) * 10800.0 / Math.PI;
    }

    private static double GetDY(double lat)
    {
        return (Math.Atan(Math.Exp(lat * Math.PI / 10800.0)) * 10800.0 / Math.PI - 2700.0) * 2.0;
    }

    private static (double, double) LatLon2XY(WatchfulModels.CPA.FlatCoord flatcoord, double lat, double lon)
    {
        lat *= 60.0;
        lon *= 60.0;

        // Both axes are scaled by the same centre cosine, so near the centre the plane keeps
        // Mercator's shape in meters.
        double dy = GetDLat(lat) - flatcoord.LatCentreBase;
        double dx = (lon - flatcoord.CentreLon) * flatcoord.CosMileLength;
        double vy = dy * flatcoord.CosMileLength;

        return (dx, vy);
    }

    private static MPoint XY2LatLon(WatchfulModels.CPA.FlatCoord flatcoord, double x, double y)
    {
        double dy = GetDY(y / flatcoord.CosMileLength + flatcoord.LatCentreBase);
        double dx = x / flatcoord.CosMileLength + flatcoord.CentreLon;

        // Multiplying by 1/60 turns minutes into degrees; X is longitude.
        return new MPoint(dx * 0.01666666666667, dy * 0.01666666666667);
    }
}
