/*
 * Extends CPA with an Id, range, bearing and the own vessel's coordinates, copying both positions
 * from Mapsui points in its full constructor.
 */
using Mapsui;

namespace WatchfulModels.CPA;

public class VesselCPA: CPA
{
    public int Id
    {
        get;
        set;
    }

    public double RangeNM
    {
        get;
        set;
    }

    public double Bearing
    {
        get;
        set;
    }
    
    public double? OwnVesselX
    {
        get;
        set;
    }
    
    public double? OwnVesselY
    {
        get;
        set;
    }
    

    public VesselCPA() {}

    public VesselCPA(double time,
                     double distance,
                     MPoint point,
                     MPoint ownVesselPoint,
                     bool valid): base(time,
                                       distance)
    {
        Time = time;
        Distance = distance;
        X = point.X;
        Y = point.Y;
        OwnVesselX = ownVesselPoint.X;
        OwnVesselY = ownVesselPoint.Y;
        // Runs after the base constructor, replacing the false it set for Valid with the caller's
        // flag.
        Valid = valid;
    }
    
    /// <summary>
    /// True for a negative Time or any Time above 15, e.g. Time 10 gives false whatever Distance
    /// is.
    /// </summary>
    public bool IsNotDangerous => Time < 0 || Time > 15 || (Time > 15 && Distance > 2);
}
