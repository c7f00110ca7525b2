/*
 * Logged fishing gear position for the map, scoped to a client and project and carrying a sync
 * state and a server version number. It stores the gear's coordinates next to the logging vessel's
 * position, the bearing, the distance and the measurement unit used. PositionDDM formats the gear
 * coordinates through Geographic.
 */
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulModels;

public class FishingGear : BaseModel, 
	IMapEntity, IUserLoggableTwoWayRelation, IUserLoggable,
	IClientProject, ISynchronizable
{
	public FishingGearType GearType { get; set; }
	public double Latitude { get; set; }
	public double Longitude { get; set; }
	/// <summary>
	/// The latitude and longitude strings are joined by a single space, and 3 is passed to each
	/// formatter.
	/// </summary>
	public string PositionDDM => Geographic.LatitudeDDM(Latitude, 3) + " " + Geographic.LongitudeDDM(Longitude, 3);
	public double VesselLatitude { get; set; }
	public double VesselLongitude { get; set; }
	public double Bearing { get; set; }
	public double Distance { get; set; }
	public MeasurementUnits MeasurementUnit { get; set; }
	public string? VesselName { get; set; } = "";
	public string Description { get; set; } = string.Empty;
	public string TypeString => "Fishing Gear";
	/// <summary>
	/// The label uses the gear type description and CreatedDate, not DateTime.
	/// </summary>
	public string MapListDescription => $"{GearType.GetDescription()} - {LoggedByMmsi}_{CreatedDate.ToUnderscoreDelimitedDateTimeString()}";
	public uint LoggedByMmsi { get; set; }
	public DateTime DateTime { get; set; }
	public int ClientId { get; set; }
	public int ProjectId { get; set; }
	public int ServerVersionNumber { get; set; }
	public SyncState SyncState { get; set; }
	public bool Deleted { get; set; }
	public MapPopupMode ViewMode => MapPopupMode.ViewFishingGear;
	public MapPopupMode EditMode => MapPopupMode.EditFishingGear;
}
