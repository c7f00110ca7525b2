/*
 * Keeps the own vessel's status periods in step between the local SQLite repository and the cloud
 * repository, for the current client, project and own vessel. Each run pulls cloud rows using a
 * stored modified-date bound and merges them locally as FromServer. It then pushes the local-only
 * rows and marks them FromServer as well. The bound and the (client, project, MMSI) filter it
 * belongs to are instance state kept across runs, and a change to any part of that filter resets
 * the bound to a year before now.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

/// <summary>
/// The own vessel's status periods, for its client and project.
/// </summary>
public class VesselStatusSyncService : BaseSyncService
{
    private readonly LocalVesselStatusRepository localVesselStatusRepository;
    private readonly VesselStatusRepository vesselStatusRepository;
    private readonly UserState userState;
    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    /// <summary>
    /// Bound passed to the cloud pull. Example: with the bound at D 09:00, a row modified at D
    /// 10:00 moves it to D-1 10:00, and each later row in the list modified after the new bound
    /// replaces it again.
    /// </summary>
    private DateTime latestModifiedDateTime;
    /// <summary>
    /// Holds the boxed tuple that each run's filter is compared with; it stays null until a run has
    /// a client, a project and an own vessel.
    /// </summary>
    private object? latestSyncFilter;

    public VesselStatusSyncService(
        LocalVesselStatusRepository localVesselStatusRepository,
        VesselStatusRepository vesselStatusRepository,
        UserState userState,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService)
    {
        this.localVesselStatusRepository = localVesselStatusRepository;
        this.vesselStatusRepository = vesselStatusRepository;
        this.userState = userState;
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Vessel Statuses";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Without a user, client, project or own vessel this is a no-op that completes normally.
        if (!userState.IsLoggedIn) return Task.CompletedTask;
        // These values are captured by the task below, so a selection change during the run does
        // not alter the filter that run uses.
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVessel = ownVesselService.OwnVessel;

        if (clientId != null && projectId != null && ownVessel != null)
        {
            var ownVesselMmsi = ownVessel.MMSI;
            var syncFilter = (clientId.Value, projectId.Value, ownVesselMmsi);
            // ValueTuple.Equals(object) is false for null, and also for a tuple that differs in
            // any of its three parts.
            if (!syncFilter.Equals(latestSyncFilter))
            {
                latestModifiedDateTime = DateTime.Now.AddYears(-1);
                latestSyncFilter = syncFilter;
            }

            return Task.Run(async () =>
            {
                var latestServerEntityList = await vesselStatusRepository.GetLatestEntityListAsync(
                    latestModifiedDateTime, clientId.Value, projectId.Value, ownVesselMmsi
                );
                foreach (var serverEntity in latestServerEntityList)
                {
                    // The next pull overlaps the newest ModifiedDate by a day.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);
                    serverEntity.SyncState = SyncState.FromServer;
                    await localVesselStatusRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // Read after the merge, so the pull always comes before the push.
                var localNotServerSyncedEntities = await localVesselStatusRepository.GetLocalOnlyEntities(
                    clientId.Value, projectId.Value, ownVesselMmsi
                );
                // If the cloud merge throws, SaveAsync is skipped and the rows keep their local
                // sync state.
                await vesselStatusRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                await localVesselStatusRepository.SaveAsync(localNotServerSyncedEntities, SyncState.FromServer);
            }, cancellationToken);
        }

        return Task.CompletedTask;
    }
}
