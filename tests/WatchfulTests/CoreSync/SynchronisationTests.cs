/*
 * Runs a signed-in app until its first automatic sync round, then checks that a vessel saved only
 * locally was uploaded to the cloud. It also checks that a logged vessel added in the cloud comes
 * down on a forced round. A last forced round, after the project is changed, shows that records
 * dated ten days back are still fetched for the new project.
 */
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
    public async Task LocalRecordGoesUpOnTheFirstAutomaticRoundAndARecordLoggedOnShoreComesDown()
    {
        using var localDatabase = new TempLocalDatabase();
        using var app = new CoreApp(localDatabase);
        // RunContinuationsAsynchronously keeps the awaiting test off the thread that raises the
        // event, and TrySetResult ignores every round after the first.
        var round = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Subscribed before sign-in, so the first round's event cannot be missed.
        app.Get<AppEventHub>().Subscribe<SynchronizationTriggeredEvent>(_ => round.TrySetResult());
        await app.SignInAsync();
        var clientProjectUser = app.Get<IClientProjectService>().ClientProjectUser!;
        // Fresh ids keep these records apart from other tests' records in the shared cloud
        // database.
        var (clientId, projectId) = (CloudDb.NewId(), CloudDb.NewId());
        (clientProjectUser.ClientId, clientProjectUser.ProjectId) = (clientId, projectId);
        var localVessels = app.Get<LocalVesselsRepository>();
        uint seenMmsi = (uint)CloudDb.NewId();
        await localVessels.SaveAsync(new Vessel { MMSI = seenMmsi, Name = "Seen", Command = "!AIVDM" });

        // The first automatic round starts 20 s after sign-in.
        await round.Task.WaitAsync(TimeSpan.FromSeconds(90));
        // No local-only vessels left means the round uploaded the vessel and marked it as
        // synchronized.
        Assert.Equal(0, await localVessels.CountLocalOnlyEntities());
        using (var dbContext = CloudDb.Factory.CreateDbContext())
            Assert.Equal("Seen", dbContext.Vessels.Single(v => v.MMSI == seenMmsi).Name);

        await CloudDb.AddAsync(new LoggedVessel { ClientId = clientId, ProjectId = projectId, LoggedByMmsi = CoreApp.Mmsi, MMSI = 244660001, DateTime = DateTime.UtcNow, ModifiedDate = DateTime.UtcNow, Description = "logged on shore" });
        // The test expects nine successes, one for each of the nine entity sync services
        // registered in CoreApp.
        var results = app.Get<SyncService>().ForceExecute(CancellationToken.None);

        Assert.Equal(9, results.Count(r => r.Value == "Synchronization successful"));
        var local = Assert.Single(await app.Get<LocalLoggedVesselsRepository>().GetEntityListAsync(clientId, projectId));
        // The row that came down is marked FromServer, not NotSynchronized.
        Assert.Equal(("logged on shore", SyncState.FromServer), (local.Description, local.SyncState));

        // After a switch of project, that project's older records still come down.
        var otherProjectId = CloudDb.NewId();
        clientProjectUser.ProjectId = otherProjectId;
        // Both dates lie ten days before the earlier rounds ran.
        await CloudDb.AddAsync(new LoggedVessel { ClientId = clientId, ProjectId = otherProjectId, LoggedByMmsi = CoreApp.Mmsi, MMSI = 244660002, DateTime = DateTime.UtcNow.AddDays(-10), ModifiedDate = DateTime.UtcNow.AddDays(-10), Description = "logged last week" });
        app.Get<SyncService>().ForceExecute(CancellationToken.None);
        Assert.Single(await app.Get<LocalLoggedVesselsRepository>().GetEntityListAsync(clientId, otherProjectId));
    }
}
