/*
 * Exercises the cloud repositories' merge of entities sent from a vessel against a real PostgreSQL
 * database. Log records are inserted, or overwrite the server copy that has the same Guid. Two-way
 * records compare server version numbers before taking local values. Vessels are matched by MMSI
 * instead of Guid. Each test uses fresh random client, project or MMSI values, so rows from other
 * runs cannot match.
 */
using Microsoft.Extensions.Logging.Abstractions;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulTests.CloudDatabase;

public class CloudSyncTests
{
    /// <summary>
    /// A fixed creation date lets the tests tell whether an update kept the server's date or took
    /// the one that was sent.
    /// </summary>
    private static readonly DateTime FirstStored = new(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);

    [Fact]
    public async Task LocalEntitiesAreInsertedOrUpdateTheServerCopy()
    {
        int clientId = CloudDb.NewId(), projectId = CloudDb.NewId();
        var onServer = new Communication { ClientId = clientId, ProjectId = projectId, LoggedByMmsi = 235000001, Description = "old", CreatedDate = FirstStored };
        await CloudDb.AddAsync(onServer);
        // It has the same Guid as the stored record, so the merge updates that row; its newer
        // CreatedDate is expected to be ignored.
        var changed = new Communication { Guid = onServer.Guid, ClientId = clientId, ProjectId = projectId, LoggedByMmsi = 235000001, Description = "new", CreatedDate = DateTime.UtcNow };
        var added = new Communication { ClientId = clientId, ProjectId = projectId, LoggedByMmsi = 235000001, Description = "added" };
        var repository = new CommunicationsRepository(CloudDb.Factory, NullLogger<CommunicationsRepository>.Instance);
        // One minute back, so both the inserted and the updated record fall inside the window
        // passed to GetLatestEntityListAsync, even though the updated one keeps its earlier
        // creation date.
        var before = DateTime.UtcNow.AddMinutes(-1);

        var merged = await repository.TryMergeLocalEntitiesAsync(new List<Communication> { changed, added });

        Assert.All(merged, c => Assert.Equal(SyncState.FromServer, c.SyncState));
        var stored = await repository.GetLatestEntityListAsync(before, clientId, projectId, 235000001);
        // Order sorts the descriptions, so the check does not depend on the order in which the
        // query returns rows.
        Assert.Equal(new[] { "added", "new" }, stored.Select(c => c.Description).Order());
        var updated = await repository.GetEntityAsync(onServer.Guid);
        // The update keeps the server's creation date, whatever the vessel sent.
        Assert.Equal(FirstStored, updated.CreatedDate);
        Assert.Equal(SyncState.FromServer, updated.SyncState);
    }

    [Fact]
    public async Task TwoWayEntityKeepsTheHigherServerVersion()
    {
        int clientId = CloudDb.NewId(), projectId = CloudDb.NewId();
        // The server holds version 3 for this Guid while the local copy below says 2, so the local
        // copy is out of date.
        var newer = new FishingGear { ClientId = clientId, ProjectId = projectId, Description = "server", ServerVersionNumber = 3 };
        // Both sides hold version 2, so the local values win; LoggedByMmsi differs to show which
        // side keeps it.
        var same = new FishingGear { ClientId = clientId, ProjectId = projectId, Description = "server", ServerVersionNumber = 2, LoggedByMmsi = 235000002, CreatedDate = FirstStored };
        await CloudDb.AddAsync(newer, same);
        var outdatedLocal = new FishingGear { Guid = newer.Guid, ClientId = clientId, ProjectId = projectId, Description = "local", ServerVersionNumber = 2 };
        var currentLocal = new FishingGear { Guid = same.Guid, ClientId = clientId, ProjectId = projectId, Description = "local", ServerVersionNumber = 2, LoggedByMmsi = 235000009 };
        var noProject = new FishingGear { ClientId = clientId, Description = "no project" };
        var repository = new FishingGearRepository(CloudDb.Factory, NullLogger<VesselsRepository>.Instance);

        await repository.TryMergeLocalEntitiesAsync(new List<FishingGear> { outdatedLocal, currentLocal, noProject });

        // The outdated local copy is only flagged; the server row stays as it was, as the next
        // lines check.
        Assert.Equal(SyncState.MergeConflict, outdatedLocal.SyncState);
        var keptServer = await repository.GetEntityAsync(newer.Guid);
        Assert.Equal(("server", 3), (keptServer.Description, keptServer.ServerVersionNumber));
        // An equal version takes the local values, a version one higher, and keeps who logged it.
        Assert.Equal(SyncState.FromServer, currentLocal.SyncState);
        var updated = await repository.GetEntityAsync(same.Guid);
        Assert.Equal(("local", 3, 235000002u, FirstStored), (updated.Description, updated.ServerVersionNumber, updated.LoggedByMmsi, updated.CreatedDate));
        // A record without a project is not saved.
        await Assert.ThrowsAsync<InvalidOperationException>(() => repository.GetEntityAsync(noProject.Guid));
    }

    [Fact]
    public async Task VesselsAreInsertedOrUpdatedInBulkByMmsi()
    {
        // NewId returns a value between 1,000,000 and int.MaxValue, so the cast to uint keeps the
        // value unchanged.
        uint knownMmsi = (uint)CloudDb.NewId(), newMmsi = (uint)CloudDb.NewId();
        var onServer = new Vessel { MMSI = knownMmsi, Name = knownMmsi.ToString(), CallSign = "KEEP", Command = "!AIVDM", Latitude = 53.0 };
        await CloudDb.AddAsync(onServer);
        // The local database gives the same vessel its own Guid: vessels match by MMSI.
        var local = new Vessel { MMSI = knownMmsi, Name = "NORTH STAR", CallSign = "OTHER", Command = "!AIVDM", Latitude = 54.0, DateTime = DateTime.UtcNow };
        var unknown = new Vessel { MMSI = newMmsi, Name = "NEW", Command = "!AIVDM", Latitude = 55.0 };
        var repository = new VesselsRepository(CloudDb.Factory, NullLogger<VesselsRepository>.Instance);

        var merged = await repository.TryMergeLocalEntitiesAsync(new List<Vessel> { local, unknown });

        Assert.All(merged, v => Assert.Equal(SyncState.FromServer, v.SyncState));
        using var dbContext = CloudDb.Factory.CreateDbContext();
        // Ordering by latitude puts the updated vessel (54.0) before the new one (55.0).
        var stored = dbContext.Vessels.Where(v => v.MMSI == knownMmsi || v.MMSI == newMmsi).OrderBy(v => v.Latitude).ToList();
        Assert.Equal(2, stored.Count);
        // The name that was only the MMSI is replaced, the call sign once set is kept, the position
        // follows the vessel.
        Assert.Equal((onServer.Guid, "NORTH STAR", "KEEP", 54.0), (stored[0].Guid, stored[0].Name, stored[0].CallSign, stored[0].Latitude));
        Assert.Equal((unknown.Guid, "NEW"), (stored[1].Guid, stored[1].Name));
    }
}
