/*
 * Keeps the own vessel's logged vessels in step between the local and cloud repositories, for one
 * client, project and MMSI at a time. Each run pulls the cloud entities changed since a stored
 * cursor and merges them locally. It then pushes the local-only entities to the cloud and stores
 * them as FromServer. The cursor and the filter it belongs to are fields, so they carry over
 * between runs of the same instance.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

/// <summary>
/// Visual targets logged by the own vessel, for its client and project.
/// </summary>
public class LoggedVesselSyncService : BaseSyncService
{
    private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
    private readonly LoggedVesselsRepository loggedVesselsRepository;
    private readonly UserState userState;
    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    /// <summary>
    /// Lower bound on ModifiedDate for the next pull; it starts one year back, so a first run asks
    /// for the past year's changes.
    /// </summary>
    private DateTime latestModifiedDateTime;
    /// <summary>
    /// Boxed (client, project, MMSI) tuple that the cursor belongs to; it stays null until a run
    /// has all three values.
    /// </summary>
    private object? latestSyncFilter;

    public LoggedVesselSyncService(
        LocalLoggedVesselsRepository localLoggedVesselsRepository,
        LoggedVesselsRepository loggedVesselsRepository,
        UserState userState,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService)
    {
        this.localLoggedVesselsRepository = localLoggedVesselsRepository;
        this.loggedVesselsRepository = loggedVesselsRepository;
        this.userState = userState;
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Logged Vessels";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Without a user, client, project or own vessel this is a no-op that completes normally.
        if (!userState.IsLoggedIn) return Task.CompletedTask;
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVessel = ownVesselService.OwnVessel;

        if (clientId != null && projectId != null && ownVessel != null)
        {
            var ownVesselMmsi = ownVessel.MMSI;
            var syncFilter = (clientId.Value, projectId.Value, ownVesselMmsi);
            // Tuple Equals compares each part, so a new client, project or own-vessel MMSI sends
            // the cursor back a year; the first run always lands here because the filter is still
            // null.
            if (!syncFilter.Equals(latestSyncFilter))
            {
                latestModifiedDateTime = DateTime.Now.AddYears(-1);
                latestSyncFilter = syncFilter;
            }

            // The returned task is the sync work itself, so the caller can await it. The token
            // only keeps Task.Run from starting and is not passed to the repository calls.
            return Task.Run(async () =>
            {
                var latestServerEntityList = await loggedVesselsRepository.GetLatestEntityListAsync(
                    latestModifiedDateTime, clientId.Value, projectId.Value, ownVesselMmsi
                );
                foreach (var serverEntity in latestServerEntityList)
                {
                    // The next pull overlaps the newest ModifiedDate by a day.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);
                    // Marked FromServer before the merge, the same state the pushed entities get
                    // below.
                    serverEntity.SyncState = SyncState.FromServer;
                    await localLoggedVesselsRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // Read after the merge, so the pull always comes before the push.
                var localNotServerSyncedEntities = await localLoggedVesselsRepository.GetLocalOnlyEntities(
                    clientId.Value, projectId.Value, ownVesselMmsi
                );
                await loggedVesselsRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                // Stored as FromServer only after the push; if the push throws, this line is
                // skipped and the entities keep their local state.
                await localLoggedVesselsRepository.SaveAsync(localNotServerSyncedEntities, SyncState.FromServer);
            }, cancellationToken);
        }

        return Task.CompletedTask;
    }
}
