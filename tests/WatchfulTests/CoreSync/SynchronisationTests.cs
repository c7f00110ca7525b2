using Microsoft.Extensions.Configuration;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Cloud;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulTests.CloudDatabase;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

public class SynchronisationTests
{
    [Fact]
    public async Task LocalRecordGoesUpOnTheNextRoundCloudChangeComesBackAndSwitchedOffServiceIsSkipped()
    {
        using var localDatabase = new TempLocalDatabase();
        using var app = new CoreApp(localDatabase);
        var round = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        app.Get<AppEventHub>().Subscribe<SynchronizationTriggeredEvent>(_ => round.TrySetResult());
        await app.SignInAsync();
        var clientProjectUser = app.Get<IClientProjectService>().ClientProjectUser!;
        (clientProjectUser.ClientId, clientProjectUser.ProjectId) = (CloudDb.NewId(), CloudDb.NewId());
        var localLoggedVessels = app.Get<LocalLoggedVesselsRepository>();
        var logged = new LoggedVessel { ClientId = clientProjectUser.ClientId.Value, ProjectId = clientProjectUser.ProjectId.Value, LoggedByMmsi = CoreApp.Mmsi, MMSI = 244660001, DateTime = DateTime.UtcNow, Description = "logged on board" };
        localLoggedVessels.Save(logged);
        var localVessels = app.Get<LocalVesselsRepository>();
        uint seenMmsi = (uint)CloudDb.NewId();
        await localVessels.SaveAsync(new Vessel { MMSI = seenMmsi, Name = "Seen", Command = "!AIVDM" });

        // The first automatic round starts 20 s after sign-in.
        await round.Task.WaitAsync(TimeSpan.FromSeconds(90));
        var cloudLoggedVessels = app.Get<LoggedVesselsRepository>();
        Assert.Equal("logged on board", (await cloudLoggedVessels.GetEntityAsync(logged.Guid)).Description);
        Assert.Equal(0, await localVessels.CountLocalOnlyEntities());

        using (var dbContext = CloudDb.Factory.CreateDbContext())
        {
            Assert.Equal("Seen", dbContext.Vessels.Single(v => v.MMSI == seenMmsi).Name);
            var onShore = dbContext.LoggedVessels.Single(l => l.Guid == logged.Guid);
            (onShore.Description, onShore.ModifiedDate) = ("changed on shore", DateTime.UtcNow);
            await dbContext.SaveChangesAsync();
        }
        var syncService = app.Get<SyncService>();
        var results = syncService.ForceExecute(CancellationToken.None);

        Assert.Equal(9, results.Count(r => r.Value == "Synchronization successful"));
        var local = await localLoggedVessels.GetEntityAsync(logged.Id);
        Assert.Equal(("changed on shore", SyncState.FromServer), (local.Description, local.SyncState));

        // Switched off as SynchronizationViewModel does: vessels then stay local.
        app.Get<IConfiguration>()["VesselSyncService"] = "False";
        await app.Get<LocalUserSettingsRepository>().SaveSyncServiceStatus("VesselSyncService", false);
        Assert.True(await syncService.PauseSyncService("VesselSyncService"));
        await localVessels.SaveAsync(new Vessel { MMSI = seenMmsi, Name = "Seen", Command = "!AIVDM" });

        Assert.DoesNotContain("Vessels", syncService.ForceExecute(CancellationToken.None).Keys);
        Assert.Equal(1, await localVessels.CountLocalOnlyEntities());
    }
}
