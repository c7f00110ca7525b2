/*
 * Syncs wildlife sightings both ways for the current project. It pulls cloud rows modified after a
 * stored bound, merges them locally as FromServer, then pushes the local-only rows and marks them
 * FromServer. Unlike the vessel-scoped services, the reset check for a changed project runs inside
 * the background task.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

/// <summary>
/// Wildlife sightings are two-way, like fishing gear, and filtered by project only.
/// </summary>
public class WildlifeSyncService : BaseSyncService
{
    private readonly LocalWildlifeRepository localWildlifeRepository;
    private readonly UserState userState;
    private readonly WildlifeRepository wildlifeRepository;
    private readonly IClientProjectService clientProjectService;
    /// <summary>
    /// Example: with the bound at D 09:00 and rows modified at D 10:00 and then D 08:00, the bound
    /// ends at D-1 08:00, because the second row is still after D-1 10:00.
    /// </summary>
    private DateTime latestModifiedDateTime;

    /// <summary>
    /// Project the current lower bound belongs to.
    /// </summary>
    private object? syncedProjectId;

    public WildlifeSyncService(
        LocalWildlifeRepository localWildlifeRepository,
        UserState userState,
        WildlifeRepository wildlifeRepository,
        IClientProjectService clientProjectService)
    {
        this.localWildlifeRepository = localWildlifeRepository;
        this.userState = userState;
        this.wildlifeRepository = wildlifeRepository;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Wildlife";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // A logged-out run does nothing and leaves both the bound and the synced project as they
        // are.
        if (!userState.IsLoggedIn) return Task.CompletedTask;

        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        // Without a project this is a no-op that completes normally.
        if (projectId != null)
            return Task.Run(async () =>
            {
                // object.Equals compares the boxed project id by value, and it is false while
                // syncedProjectId is still null.
                if (!Equals(syncedProjectId, projectId.Value))
                {
                    latestModifiedDateTime = DateTime.Now.AddYears(-1);
                    syncedProjectId = projectId.Value;
                }

                var latestServerEntityList =
                    await wildlifeRepository.GetLatestEntityListAsync(latestModifiedDateTime, projectId.Value);

                foreach (var serverEntity in latestServerEntityList)
                {
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);

                    serverEntity.SyncState = SyncState.FromServer;
                    await localWildlifeRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // This read comes after the pull's merges and is limited to the project; if the
                // cloud merge throws, the save below is skipped.
                var localNotServerSyncedEntities = await localWildlifeRepository.GetLocalOnlyEntities(projectId.Value);
                await wildlifeRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                await localWildlifeRepository.SaveAsync(localNotServerSyncedEntities, SyncState.FromServer);
            }, cancellationToken);

        return Task.CompletedTask;
    }
}
