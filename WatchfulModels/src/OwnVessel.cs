/*
 * Own vessel model: a Vessel flagged IsOwnVessel that also keeps a FlatCoord, computed by
 * TargetVesselCPAFunctions from its latitude and longitude. FlatCoord is derived only in the
 * constructors and in UpdateFlatCoord. It does not follow later position changes by itself, so
 * callers refresh it after moving the vessel.
 */
using System.Collections.Concurrent;
using WatchfulModels.CPA;
using WatchfulModels.Interfaces;
using WatchfulModels.Utilities.CPAFunctions;

namespace WatchfulModels;

public class OwnVessel : Vessel, IMapEntity
{
    public FlatCoord FlatCoord { get; set; }
    
    /// <summary>
    /// No position is set here, so FlatCoord is computed from whatever Latitude and Longitude the
    /// base constructor left.
    /// </summary>
    public OwnVessel(uint mmsi) : base()
    {
        MMSI = mmsi;
        FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(Latitude, Longitude);
        IsOwnVessel = true;
    }
    
    /// <summary>
    /// Every argument is optional, so new OwnVessel() gives a vessel at 0,0 with zero course and
    /// speed. ShipType -2 and the bow, stern, port and starboard dimensions of 8, 5, 2 and 2 are
    /// fixed defaults.
    /// </summary>
    public OwnVessel(double course = 0, double speed = 0, double latitude = 0, double longitude = 0) : base()
    {
        Latitude = latitude; 
        Longitude = longitude; 
        CourseOverGround = course;
        SpeedOverGround = speed;
        ShipType = -2;
        VesselHistory = new ConcurrentQueue<VesselHistory>();
        VesselShape = new List<double[]>();
        DimensionToBow = 8;
        DimensionToStern = 5;
        DimensionToPort = 2;
        DimensionToStarboard = 2;
        FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(Latitude, Longitude);
        IsOwnVessel = true;
    }
    /// <summary>
    /// Same setup as the optional-argument constructor, with the MMSI also set.
    /// </summary>
    public OwnVessel(uint mmsi, double course, double speed, double latitude, double longitude) : base()
    {
        MMSI = mmsi; 
        Latitude = latitude; 
        Longitude = longitude; 
        CourseOverGround = course;
        SpeedOverGround = speed;
        ShipType = -2;
        VesselHistory = new ConcurrentQueue<VesselHistory>();
        VesselShape = new List<double[]>();
        DimensionToBow = 8;
        DimensionToStern = 5;
        DimensionToPort = 2;
        DimensionToStarboard = 2;
        FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(Latitude, Longitude);
        IsOwnVessel = true;
    }

    /// <summary>
    /// Call this after changing Latitude or Longitude so that FlatCoord matches the current
    /// position.
    /// </summary>
    public void UpdateFlatCoord()
    {
        FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(Latitude, Longitude);
    }
}
