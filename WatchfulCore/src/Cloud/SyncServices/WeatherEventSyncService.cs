/*
 * Keeps the own vessel's weather observations in step between the local repository and the cloud
 * repository, for the current client, project and own vessel. A run first pulls cloud rows newer
 * than a stored modified-date bound and merges each one locally marked FromServer. It then sends
 * the rows that exist only locally to the cloud and saves them as FromServer. The bound belongs to
 * one (client, project, MMSI) filter held on the instance, and switching to any other filter
 * restarts it at a year before now.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

/// <summary>
/// Weather observations of the own vessel, for its client and project.
/// </summary>
public class WeatherEventSyncService : BaseSyncService
{
    private readonly LocalWeatherEventsRepository localWeatherEventsRepository;
    private readonly WeatherEventsRepository weatherEventsRepository;
    private readonly UserState userState;
    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    /// <summary>
    /// Bound for the cloud pull. Example: with the bound at D 09:00 and rows modified at D 10:00
    /// and then D 08:00, the first sets it to D-1 10:00, and the second, still after that, sets it
    /// to D-1 08:00.
    /// </summary>
    private DateTime latestModifiedDateTime;
    private object? latestSyncFilter;

    public WeatherEventSyncService(
        LocalWeatherEventsRepository localWeatherEventsRepository,
        WeatherEventsRepository weatherEventsRepository,
        UserState userState,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService)
    {
        this.localWeatherEventsRepository = localWeatherEventsRepository;
        this.weatherEventsRepository = weatherEventsRepository;
        this.userState = userState;
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;

        // The first pull uses a bound one year before construction, in local time.
        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Weather Events";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Without a user, client, project or own vessel this is a no-op that completes normally.
        if (!userState.IsLoggedIn) return Task.CompletedTask;
        // These values are read once and captured by the task, so a mid-run change of selection
        // does not affect this run.
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVessel = ownVesselService.OwnVessel;

        if (clientId != null && projectId != null && ownVessel != null)
        {
            var ownVesselMmsi = ownVessel.MMSI;
            var syncFilter = (clientId.Value, projectId.Value, ownVesselMmsi);
            if (!syncFilter.Equals(latestSyncFilter))
            {
                latestModifiedDateTime = DateTime.Now.AddYears(-1);
                latestSyncFilter = syncFilter;
            }

            // The token is given only to Task.Run, so cancellation can prevent the start but does
            // not reach the repository calls.
            return Task.Run(async () =>
            {
                var latestServerEntityList = await weatherEventsRepository.GetLatestEntityListAsync(
                    latestModifiedDateTime, clientId.Value, projectId.Value, ownVesselMmsi
                );
                foreach (var serverEntity in latestServerEntityList)
                {
                    // The next pull overlaps the newest ModifiedDate by a day.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);
                    serverEntity.SyncState = SyncState.FromServer;
                    await localWeatherEventsRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // Read after the merge, so the pull always comes before the push.
                var localNotServerSyncedEntities = await localWeatherEventsRepository.GetLocalOnlyEntities(
                    clientId.Value, projectId.Value, ownVesselMmsi
                );
                await weatherEventsRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                // This save runs only after the cloud merge returns; if that merge throws, the
                // rows keep their local state.
                await localWeatherEventsRepository.SaveAsync(localNotServerSyncedEntities, SyncState.FromServer);
            }, cancellationToken);
        }

        return Task.CompletedTask;
    }
}
