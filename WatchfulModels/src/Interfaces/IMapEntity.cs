using WatchfulModels.Enums;

namespace WatchfulModels.Interfaces;

/// <summary>
/// Anything shown on the map and in the map entity list.
/// </summary>
public interface IMapEntity
{
    string TypeString { get; }
    string MapListDescription { get; }
    double Latitude { get; set; }
    double Longitude { get; set; }
    DateTime DateTime { get; set; }
    MapPopupMode ViewMode { get; }
    SyncState SyncState { get; set; }
}
