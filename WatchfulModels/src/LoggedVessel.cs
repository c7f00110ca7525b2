/*
 * Record of a target vessel logged by own vessel, for mapping and sync. The first constructor
 * builds a visually spotted contact at a given position: it snapshots own vessel's position and
 * motion, generates an MMSI that also becomes the name, and outlines a hull polygon of default
 * size. The second copies a tracked vessel's identity, position, motion, active-area distance and
 * bearing, guard-area CPA and shape, and records the MMSI that logged it.
 */
using NetTopologySuite.Geometries;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;
using WatchfulModels.Utilities;

namespace WatchfulModels;

public class LoggedVessel : BaseModel, IMapEntity, IUserLoggable,
	IClientProject, ISynchronizable
{
	public string Name { get; set; } = string.Empty;
	public string Description { get; set; } = string.Empty;


	public LoggedVessel()
	{
	}

    /// <summary>
    /// Own vessel's MMSI, position, course and speed are copied as values, so later movement of own
    /// vessel does not change this entry.
    /// </summary>
    public LoggedVessel( in OwnVessel ownVessel, double latitude, double longitude)
    {
	    LoggedByMmsi = ownVessel.MMSI;
	    OwnLatitude = ownVessel.Latitude;
	    OwnLongitude = ownVessel.Longitude;
	    OwnCourseOverGround = ownVessel.CourseOverGround;
	    OwnSpeedOverGround = ownVessel.SpeedOverGround;

	    TargetMethod = TargetMethod.Visual;
	    Longitude = longitude;
	    Latitude = latitude;
	    DateTime = DateTime.UtcNow;
	    
	    // The same generated number fills both MMSI and Name.
	    var mmsi = VesselHelper.GenerateMMSI();
	    MMSI = mmsi;
	    Name = mmsi.ToString();

            // This constructor receives no size or heading, so the outline uses the default hull
            // dimensions and the missing-heading value.
            List<double[]> shapePositions = VesselHelper.GetShapePositions(
	            latitude: latitude,
	            longitude: longitude,
	            centerToBow: VesselHelper.DefaultCenterToBowValue,
	            centerToStern: VesselHelper.DefaultCenterToSternValue,
	            centerToPort: VesselHelper.DefaultCenterToPortValue,
	            centerToStarboard: VesselHelper.DefaultCenterToStarboardValue,
	            trueHeading: VesselHelper.MissingTrueHeadingValue);

            Shape = Geometric.CreatePolygon(shapePositions);
    }
    
    /// <summary>
    /// Requires vessel.ActiveAreaDistanceBearing and vessel.GuardAreaCPA to be set, since both are
    /// dereferenced directly. The own-vessel fields, TargetMethod and SyncState keep their
    /// defaults.
    /// </summary>
    public LoggedVessel(Vessel vessel, uint loggedByMMSI)
    {
        
        MMSI = vessel.MMSI;
        Name = vessel.Name;
        Latitude = vessel.Latitude;
        Longitude = vessel.Longitude;
        TargetSpeedOverGround = vessel.SpeedOverGround;
        TargetCourseOverGround = vessel.CourseOverGround;
        // Both values are stored after the getters' default rounding to 2 decimals, so 1.23456 nm
        // becomes 1.23.
        DistanceToAsset = vessel.ActiveAreaDistanceBearing.GetDistance();
        BearingToAsset = vessel.ActiveAreaDistanceBearing.GetBearing();
        CpaToAsset = vessel.GuardAreaCPA.Distance;
        TcpaToAsset = vessel.GuardAreaCPA.Time;
        DateTime = vessel.DateTime;
        Shape = Geometric.CreatePolygon(vessel.VesselShape);

        //Logged Vessel
        LoggedByMmsi = loggedByMMSI;
    }
    
    public ThreatRating ThreatRating { get; set; }
    public TargetMethod TargetMethod { get; set; }
    public TypeOfVessel TypeOfVessel { get; set; }

	public Polygon Shape { get; set; }
	public double Latitude { get; set; }
	public double Longitude { get; set; }
	public double OwnLatitude { get; set; }
	public double OwnLongitude { get; set; }
	public double TargetSpeedOverGround { get; set; }
	public double TargetCourseOverGround { get; set; }
	public double OwnSpeedOverGround { get; set; }
	public double OwnCourseOverGround { get; set; }
	public double DistanceToAsset { get; set; }
	public double BearingToAsset { get; set; }
	public double CpaToAsset { get; set; }
	public double TcpaToAsset { get; set; }
	public double KilometerPoints { get; set; }
	public string TypeString => "Logged Vessel";
	/// <summary>
	/// The label combines the target MMSI, the logging MMSI and CreatedDate.
	/// </summary>
	public string MapListDescription => $"Logged Vessel {MMSI} - {LoggedByMmsi}_{CreatedDate.ToUnderscoreDelimitedDateTimeString()}";
	public uint LoggedByMmsi { get; set; }
	public uint MMSI { get; set; }
	public DateTime DateTime { get; set; }
	public int ClientId { get; set; }
	public int ProjectId { get; set; }
    public SyncState SyncState { get; set; }
	public bool Deleted { get; set; }
	public MapPopupMode ViewMode => MapPopupMode.ViewLoggedVessel;
	public MapPopupMode EditMode => MapPopupMode.EditLoggedVessel;
}
