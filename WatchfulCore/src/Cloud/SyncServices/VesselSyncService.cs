using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;

namespace WatchfulCore.Cloud.SyncServices;

/// <summary>
/// Vessels only go up: each vessel waiting for upload is merged into the cloud by MMSI, and the
/// state the merge gives it is stored locally. Client, project and own vessel play no part.
/// </summary>
public class VesselSyncService : BaseSyncService
{
    private readonly LocalVesselsRepository localVesselsRepository;
    private readonly VesselsRepository vesselsRepository;
    private readonly UserState userState;

    public VesselSyncService(
        LocalVesselsRepository localVesselsRepository,
        VesselsRepository vesselsRepository,
        UserState userState)
    {
        this.localVesselsRepository = localVesselsRepository;
        this.vesselsRepository = vesselsRepository;
        this.userState = userState;
    }

    public override string Description => "Vessels";

    public override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        if (!userState.IsLoggedIn) return Task.CompletedTask;

        return Task.Run(async () =>
        {
            var localNotServerSyncedEntities = await localVesselsRepository.GetLocalOnlyEntities();
            await vesselsRepository.TryMergeLocalEntitiesAsync(localNotServerSyncedEntities);
            await localVesselsRepository.PatchSyncState(localNotServerSyncedEntities);
        }, cancellationToken);
    }
}
