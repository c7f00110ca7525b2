using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

/// <summary>
/// Vessel positions need only the shared key and timestamp mapping.
/// </summary>
public class VesselHistoryConfiguration : BaseModelConfiguration<VesselHistory>
{
}
