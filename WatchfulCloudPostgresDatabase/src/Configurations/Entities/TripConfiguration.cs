using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

/// <summary>
/// Trips need only the shared user-loggable mapping.
/// </summary>
public class TripConfiguration : IUserLoggableConfiguration<Trip>
{
}
