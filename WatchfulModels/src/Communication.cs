/*
 * Communication record placed on the map and synced per client and project. Its list label joins
 * the call type description with the logging MMSI and the creation date. The view and edit modes
 * pick the communication popups.
 */
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;

namespace WatchfulModels;

public class Communication : BaseModel, IUserLoggable,
	IClientProject, ISynchronizable, IMapEntity
{
	public uint LoggedByMmsi { get; set; }
	public DateTime DateTime { get; set; }
	public SyncState SyncState { get; set; }
	public int ClientId { get; set; }
	public int ProjectId { get; set; }
	public string Description { get; set; } = "";
	public string TypeString => "Communication";
	/// <summary>
	/// The timestamp part comes from CreatedDate, not from the DateTime property.
	/// </summary>
	public string MapListDescription => $"{CallType.GetDescription()} - {LoggedByMmsi}_{CreatedDate.ToUnderscoreDelimitedDateTimeString()}";
	public double Latitude { get; set; }
	public double Longitude { get; set; }
	public CommunicationType CommunicationType { get; set; }
	public CallType CallType { get; set; }
	public bool Deleted { get; set; }
	public MapPopupMode ViewMode => MapPopupMode.ViewCommunication;
	public MapPopupMode EditMode => MapPopupMode.EditCommunication;
}
