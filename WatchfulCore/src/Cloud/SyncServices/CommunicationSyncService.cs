/*
 * Syncs communications for the current client, project and own vessel in both directions. Server
 * records modified after a moving lower bound are merged into the local store, then local-only
 * records are merged to the server. The bound and the filter it was built for persist between
 * runs.
 */
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Cloud.SyncServices;

public class CommunicationSyncService : BaseSyncService
{
    private readonly LocalCommunicationsRepository localCommunicationsRepository;
    private readonly CommunicationsRepository communicationsRepository;
    private readonly UserState userState;
    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    /// <summary>
    /// Lower bound for the server query. latestSyncFilter holds the boxed (client, project, MMSI)
    /// tuple this bound belongs to, and is null before the first run.
    /// </summary>
    private DateTime latestModifiedDateTime;
    private object? latestSyncFilter;

    public CommunicationSyncService(
        LocalCommunicationsRepository localCommunicationsRepository,
        CommunicationsRepository communicationsRepository,
        UserState userState,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService)
    {
        this.localCommunicationsRepository = localCommunicationsRepository;
        this.communicationsRepository = communicationsRepository;
        this.userState = userState;
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;

        latestModifiedDateTime = DateTime.Now.AddYears(-1);
    }

    public override string Description => "Communications";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Without a login, a client, a project or an own vessel, the run does nothing and returns
        // an already completed task.
        if (!userState.IsLoggedIn) return Task.CompletedTask;
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVessel = ownVesselService.OwnVessel;

        if (clientId != null && projectId != null && ownVessel != null)
        {
            var ownVesselMmsi = ownVessel.MMSI;
            var syncFilter = (clientId.Value, projectId.Value, ownVesselMmsi);
            // Tuple equality is checked element by element and a null filter never matches, so the
            // first run and any change of client, project or vessel restart from one year back.
            if (!syncFilter.Equals(latestSyncFilter))
            {
                latestModifiedDateTime = DateTime.Now.AddYears(-1);
                latestSyncFilter = syncFilter;
            }

            // The token only keeps the work from starting; none of the calls inside receive it.
            return Task.Run(async () =>
            {
                var latestServerEntityList = await communicationsRepository.GetLatestEntityListAsync(
                    latestModifiedDateTime, clientId.Value, projectId.Value, ownVesselMmsi
                );
                foreach (var serverEntity in latestServerEntityList)
                {
                    // The bound moves only when an entity's date exceeds it, and then to one day
                    // before that date, so the next query overlaps by a day. For example, with the
                    // bound at T and entities at T+5d then T+2d, the bound ends at T+4d, because
                    // T+2d is below T+4d.
                    if (serverEntity.ModifiedDate > latestModifiedDateTime)
                        latestModifiedDateTime = new DateTime(serverEntity.ModifiedDate.Ticks).AddDays(-1);
                    serverEntity.SyncState = SyncState.FromServer;
                    await localCommunicationsRepository.TryMergeServerEntityAsync(serverEntity);
                }

                // Read with the same three filter values, pushed to the server, then saved locally
                // with the FromServer state.
                var localNotServerSyncedEntities = await localCommunicationsRepository.GetLocalOnlyEntities(
                    clientId.Value, projectId.Value, ownVesselMmsi
                );
                await communicationsRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
                await localCommunicationsRepository.SaveAsync(localNotServerSyncedEntities, SyncState.FromServer);
            }, cancellationToken);
        }

        return Task.CompletedTask;
    }
}
