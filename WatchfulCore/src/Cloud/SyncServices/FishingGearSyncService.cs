/*
 * Syncs fishing gear for the current project in both directions. Server records modified after a
 * lower bound are pulled into the local store, then local-only records are pushed to the server
 * and saved locally as FromServer. Only the project scopes the queries, and the bound resets to
 * one year back when the project changes.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

public class FishingGearSyncService : BaseSyncService
{
    private readonly LocalFishingGearRepository localFishingGearRepository;
    private readonly UserState userState;
    private readonly FishingGearRepository fishingGearRepository;
    private readonly IClientProjectService clientProjectService;
    private DateTime latestModifiedDateTime;

    /// <summary>
    /// Project the current lower bound belongs to.
    /// </summary>
    private object? syncedProjectId;


    public List<FishingGear> MergeConflictedFishingGear { get; set; } = new();

    public FishingGearSyncService(
        LocalFishingGearRepository localFishingGearRepository,
        UserState userState,
        FishingGearRepository fishingGearRepository,
        IClientProjectService clientProjectService)
    {
        this.localFishingGearRepository = localFishingGearRepository;
        this.userState = userState;
        this.fishingGearRepository = fishingGearRepository;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Fishing Gear";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Nothing runs without a login or a project, and the returned task is already complete.
        if (!userState.IsLoggedIn) return Task.CompletedTask;

        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        if (projectId != null)
            return Task.Run(async () =>
            {
                // The static Equals compares the boxed values, so a null syncedProjectId never
                // matches and the first run resets the bound. This check runs on the pool thread,
                // not before Task.Run as in the other two services.
                if (!Equals(syncedProjectId, projectId.Value))
                {
                    latestModifiedDateTime = DateTime.Now.AddYears(-1);
                    syncedProjectId = projectId.Value;
                }

                var latestServerEntityList =
                    await fishingGearRepository.GetLatestEntityListAsync(latestModifiedDateTime, projectId.Value);

                foreach (var serverEntity in latestServerEntityList)
                {
                    // Each entity date that exceeds the current bound moves it to one day before
                    // that date, so each query overlaps the previous one by a day.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);

                    serverEntity.SyncState = SyncState.FromServer;
                    await localFishingGearRepository.TryMergeServerEntityAsync(serverEntity);
                }

                var localNotServerSyncedEntities = await localFishingGearRepository.GetLocalOnlyEntities(projectId.Value);
                await fishingGearRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                // These entities are stored locally as FromServer once the server merge call
                // returns.
                await localFishingGearRepository.SaveAsync(localNotServerSyncedEntities,
                    SyncState.FromServer);
            }, cancellationToken);

        return Task.CompletedTask;
    }
}
