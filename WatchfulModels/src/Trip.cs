/*
 * Trip record for one vessel within a client and project, with a sync state and a deleted flag.
 * The full constructor sets CreatedDate, ModifiedDate and StartDate all to the given start. It
 * leaves EndDate null and DateTime at its default.
 */
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulModels;

public class Trip : BaseModel, IUserLoggable,
	IClientProject, ISynchronizable
{
	public Trip() { }

	public Trip(int clientId, int projectId, uint ownVesselMmsi, DateTime startDate)
	{
		ClientId = clientId;
		ProjectId = projectId;
		LoggedByMmsi = ownVesselMmsi;
		CreatedDate = startDate;
		ModifiedDate = startDate;
		StartDate = startDate;
	}
	public uint LoggedByMmsi { get; set; }
	public DateTime DateTime { get; set; }
	public DateTime StartDate { get; set; }
	public DateTime? EndDate { get; set; }
	public SyncState SyncState { get; set; }
	public bool Deleted { get; set; }
	public int ClientId { get; set; }
	public int ProjectId { get; set; }
}
