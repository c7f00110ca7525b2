/*
 * A logged wildlife sighting shown on the map: type, free-text species and description, direction
 * of travel and observed action. It stores two positions, Latitude/Longitude and a separate
 * OwnLatitude/OwnLongitude. Like other logged records, it carries the logging MMSI, client,
 * project, sync state, a Deleted flag and ServerVersionNumber.
 */
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulModels.Wildlife
{
    public class Wildlife : BaseModel, IMapEntity, IUserLoggableTwoWayRelation, IUserLoggable, IClientProject, ISynchronizable
    {
        public WildlifeType WildlifeType { get; set; }
        public string Species { get; set; } = "";
        public string Description { get; set; } = "";
        public CardinalDirection DirectionOfTravel { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double OwnLatitude { get; set; }
        public double OwnLongitude { get; set; }
        public WildlifeAction WildlifeAction { get; set; }
        public string TypeString => "Wildlife";
        /// <summary>
        /// Joins the GetDescription text of the wildlife type and the action with " - ".
        /// </summary>
        public string MapListDescription => $"{WildlifeType.GetDescription()} - {WildlifeAction.GetDescription()}";
        public uint LoggedByMmsi { get; set; }
        public DateTime DateTime { get; set; }
        public int ClientId { get; set; }
        public int ProjectId { get; set; }
        public int ServerVersionNumber { get; set; }
        public SyncState SyncState { get; set; }
        public bool Deleted { get; set; }
        public MapPopupMode ViewMode => MapPopupMode.ViewWildlife;
        public MapPopupMode EditMode => MapPopupMode.EditWildlife;
    }
}
