/*
 * Health, safety and environment event placed on the map, scoped to a client and project, with a
 * sync state and a deleted flag. Its list label is a fixed prefix followed by the logging MMSI and
 * the creation date. The view and edit modes select the matching popups.
 */
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;

namespace WatchfulModels;

public class HealthSafetyEnvironmentEvent : BaseModel, IMapEntity, IUserLoggable,
	IClientProject, ISynchronizable
{
	public DateTime DateTime { get; set; }
	public double Latitude { get; set; }
	public double Longitude { get; set; }
	public uint LoggedByMmsi { get; set; }
	public SyncState SyncState { get; set; }
	public int ClientId { get; set; }
	public int ProjectId { get; set; }
	public string Description { get; set; } = "";
	public string TypeString => "H.S.E Event";
	public string MapListDescription => $"H.S.E. Event - {LoggedByMmsi}_{CreatedDate.ToUnderscoreDelimitedDateTimeString()}";
	public HealthSafetyEnvironmentType HealthSafetyEnvironmentType { get; set; }
	public bool Deleted { get; set; }
	public MapPopupMode ViewMode => MapPopupMode.ViewHealthSafetyEnvironmentEvent;
	public MapPopupMode EditMode => MapPopupMode.EditHealthSafetyEnvironmentEvent;
}
