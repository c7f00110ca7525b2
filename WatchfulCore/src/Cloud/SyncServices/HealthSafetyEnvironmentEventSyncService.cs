/*
 * Syncs health, safety and environment events for the current client, project and own vessel.
 * Server records modified after a stored lower bound are merged locally as FromServer, then
 * local-only records are merged to the server and saved locally as FromServer. The bound is kept
 * between runs and restarts one year back whenever the client, project or vessel MMSI differs from
 * the last run.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

public class HealthSafetyEnvironmentEventSyncService : BaseSyncService
{
    private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;
    private readonly HealthSafetyEnvironmentEventRepository healthSafetyEnvironmentEventRepository;
    private readonly UserState userState;
    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    private DateTime latestModifiedDateTime;
    /// <summary>
    /// Boxed (client, project, MMSI) tuple the current bound belongs to; it is null until the first
    /// run with all three values present.
    /// </summary>
    private object? latestSyncFilter;

    public HealthSafetyEnvironmentEventSyncService(
        LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository,
        HealthSafetyEnvironmentEventRepository healthSafetyEnvironmentEventRepository,
        UserState userState,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService)
    {
        this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
        this.healthSafetyEnvironmentEventRepository = healthSafetyEnvironmentEventRepository;
        this.userState = userState;
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "H.S.E.";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // A missing login, client, project or own vessel makes the run a no-op that returns an
        // already completed task.
        if (!userState.IsLoggedIn) return Task.CompletedTask;
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVessel = ownVesselService.OwnVessel;

        if (clientId != null && projectId != null && ownVessel != null)
        {
            var ownVesselMmsi = ownVessel.MMSI;
            var syncFilter = (clientId.Value, projectId.Value, ownVesselMmsi);
            // Tuple equality is checked element by element and never matches null, so the first
            // run and every filter change reset the bound before the query.
            if (!syncFilter.Equals(latestSyncFilter))
            {
                latestModifiedDateTime = DateTime.Now.AddYears(-1);
                latestSyncFilter = syncFilter;
            }

            // The token is checked only when the work is scheduled; the repository calls inside do
            // not receive it.
            return Task.Run(async () =>
            {
                var latestServerEntityList = await healthSafetyEnvironmentEventRepository.GetLatestEntityListAsync(
                    latestModifiedDateTime, clientId.Value, projectId.Value, ownVesselMmsi
                );

                foreach (var serverEntity in latestServerEntityList)
                {
                    // The one-day step back can also move the bound earlier. For example, an
                    // entity three hours past the bound sets it to 21 hours before its old value,
                    // so that span is fetched again on the next run.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);
                    serverEntity.SyncState = SyncState.FromServer;
                    await localHealthSafetyEnvironmentEventRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // Uses the same three filter values as the server query. The entities are pushed
                // to the server, then saved locally as FromServer once that call returns.
                var localNotServerSyncedEntities =
                    await localHealthSafetyEnvironmentEventRepository.GetLocalOnlyEntities(
                        clientId.Value, projectId.Value, ownVesselMmsi
                    );
                await healthSafetyEnvironmentEventRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                await localHealthSafetyEnvironmentEventRepository.SaveAsync(localNotServerSyncedEntities,
                    SyncState.FromServer);
            }, cancellationToken);
        }

        return Task.CompletedTask;
    }
}
