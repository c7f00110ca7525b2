/*
 * Exercises the local SQLite repositories against a temporary database made for each test and
 * disposed after it. The areas covered are logged records with soft delete and sync states, the
 * combined map list, server merges by version number, users and their settings, connections and
 * email addresses, and the seeded species lists with vessel history. Repositories are built
 * directly from the database and its loggers. Several tests check one call's writes through
 * another call or through a raw context.
 */
using Mapsui;
using Microsoft.Extensions.Configuration;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Connections;
using WatchfulModels.Enums;
using WatchfulModels.Settings;
using WatchfulModels.Wildlife;

namespace WatchfulTests.LocalDatabase;

public class LocalRepositoriesTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty database, which
    /// Dispose removes.
    /// </summary>
    private readonly TempLocalDatabase db = new();

    public void Dispose() => db.Dispose();

    /// <summary>
    /// This is midnight UTC of the run's day; records are placed at whole hours after it so that
    /// they fall inside the one-day windows queried.
    /// </summary>
    private static readonly DateTime Today = DateTime.UtcNow.Date;

    [Fact]
    public async Task LoggedEntityIsSavedEditedSoftDeletedAndListedByDateAndProject()
    {
        var repository = new LocalCommunicationsRepository(db, db.Logger<LocalCommunicationsRepository>());
        var call = new Communication { ClientId = 1, ProjectId = 2, LoggedByMmsi = 235000001, DateTime = Today.AddHours(10), Description = "first" };
        repository.Save(call);
        repository.Save(new Communication { ClientId = 1, ProjectId = 3, LoggedByMmsi = 235000001, DateTime = Today.AddHours(10) });

        call.Description = "edited";
        // Saving the same object again edits its row, so only one record is listed for project 2.
        repository.Save(call);

        // The window runs from Today to the next midnight and filters by client 1, project 2 and
        // the logging vessel's MMSI.
        var listed = await repository.GetEntityListAsync(Today, Today.AddDays(1), 1, 2, 235000001);
        Assert.Equal("edited", Assert.Single(listed).Description);
        Assert.Equal(SyncState.NotSynchronized, listed[0].SyncState);
        Assert.Empty(await repository.GetEntityListAsync(Today.AddDays(1), Today.AddDays(2), 1, 2, 235000001));

        repository.Delete(call);
        Assert.Empty(repository.GetEntityList(Today, Today.AddDays(1), 1, 2, 235000001));
        // With getDeleted set to true, the soft-deleted row comes back with its Deleted flag set.
        Assert.True(Assert.Single(repository.GetEntityList(Today, Today.AddDays(1), 1, 2, 235000001, getDeleted: true)).Deleted);
        // Both records still count as local-only, the deleted one included: one in project 2 and
        // one in project 3.
        Assert.Equal(2, await repository.CountLocalOnlyEntities(1, 2) + await repository.CountLocalOnlyEntities(1, 3));

        // A server copy of a row marked TransferComplete updates that row rather than adding one.
        await repository.SaveAsync(call, SyncState.TransferComplete);
        await repository.TryMergeServerEntityAsync(new Communication { Guid = call.Guid, ClientId = 1, ProjectId = 2, LoggedByMmsi = 235000001, DateTime = Today.AddHours(10), Description = "ashore", SyncState = SyncState.FromServer });
        using var context = db.CreateDbContext();
        // Single with the Guid filter fails if the merge added a second row.
        Assert.Equal("ashore", Assert.Single(context.Set<Communication>(), c => c.Guid == call.Guid).Description);
    }

    [Fact]
    public void MapEntityListJoinsEveryKindOfTheDay()
    {
        var wildlife = new LocalWildlifeRepository(db, db.Logger<LocalWildlifeRepository>());
        var fishingGear = new LocalFishingGearRepository(db, db.Logger<LocalFishingGearRepository>());
        var loggedVessels = new LocalLoggedVesselsRepository(db, db.Logger<LocalLoggedVesselsRepository>());
        var communications = new LocalCommunicationsRepository(db, db.Logger<LocalCommunicationsRepository>());
        var weather = new LocalWeatherEventsRepository(db, db.Logger<LocalWeatherEventsRepository>());
        var hse = new LocalHealthSafetyEnvironmentEventRepository(db, db.Logger<LocalHealthSafetyEnvironmentEventRepository>());
        // The map list is drawn from all six repositories, which share the one database.
        var mapEntities = new LocalMapEntitiesRepository(wildlife, loggedVessels, communications, weather, hse, fishingGear);

        wildlife.Save(new Wildlife { ClientId = 1, ProjectId = 2, DateTime = Today.AddHours(1), WildlifeType = WildlifeType.Seal });
        fishingGear.Save(new FishingGear { ClientId = 1, ProjectId = 2, DateTime = Today.AddHours(2) });
        // Another client's gear in the same project stays off the map.
        fishingGear.Save(new FishingGear { ClientId = 3, ProjectId = 2, DateTime = Today.AddHours(2) });
        weather.Save(new WeatherEvent { ClientId = 1, ProjectId = 2, LoggedByMmsi = 9, DateTime = Today.AddHours(3) });
        // Another vessel's weather and a deleted call stay off the map.
        weather.Save(new WeatherEvent { ClientId = 1, ProjectId = 2, LoggedByMmsi = 8, DateTime = Today.AddHours(3) });
        var call = new Communication { ClientId = 1, ProjectId = 2, LoggedByMmsi = 9, DateTime = Today.AddHours(4) };
        communications.Save(call);
        communications.Delete(call);

        // The arguments are the day window, client 1, project 2 and vessel MMSI 9.
        var list = mapEntities.GetMapEntityList(Today, Today.AddDays(1), 1, 2, 9);

        // Wildlife and gear are saved with no LoggedByMmsi and still appear for vessel 9.
        Assert.Equal(new[] { "Wildlife", "Fishing Gear", "Weather Event" }, list.Select(e => e.TypeString));
        Assert.Single(list, e => e.GetType() == MapEntityFilter.WildlifeSelected.GetAssociatedType());
    }

    [Fact]
    public async Task TwoWayEntityTakesTheServerCopyOnlyWhenItIsNewer()
    {
        var repository = new LocalFishingGearRepository(db, db.Logger<LocalFishingGearRepository>());
        // After Save, the local copy is at server version 2 and has not been sent.
        var gear = new FishingGear { ClientId = 1, ProjectId = 2, DateTime = Today, Description = "local", ServerVersionNumber = 2 };
        repository.Save(gear);

        // A local change waits to be sent, so an older server copy is ignored and a newer one only
        // marks the conflict.
        await repository.TryMergeServerEntityAsync(new FishingGear { Guid = gear.Guid, ProjectId = 2, Description = "server", ServerVersionNumber = 1, SyncState = SyncState.FromServer });
        var stored = Assert.Single(repository.GetEntityList(2));
        Assert.Equal("local", stored.Description);

        // Version 3 is newer than the local version 2, and the row's state becomes MergeConflict.
        await repository.TryMergeServerEntityAsync(new FishingGear { Guid = gear.Guid, ProjectId = 2, Description = "server", ServerVersionNumber = 3, SyncState = SyncState.FromServer });
        Assert.Equal(SyncState.MergeConflict, Assert.Single(repository.GetEntityList(2)).SyncState);

        // Once sent, the next server copy replaces the local one.
        var other = new FishingGear { ClientId = 1, ProjectId = 2, DateTime = Today, Description = "sent" };
        repository.Save(other);
        // Passing FromServer here stands for the local change having been sent.
        await repository.SaveAsync(new List<FishingGear> { other }, SyncState.FromServer);
        await repository.TryMergeServerEntityAsync(new FishingGear { Guid = other.Guid, ProjectId = 2, DateTime = Today, Description = "changed ashore", ServerVersionNumber = 2, SyncState = SyncState.FromServer });
        Assert.Contains(repository.GetEntityList(2), g => g.Description == "changed ashore");
    }

    [Fact]
    public async Task UserSettingsAreSavedAndReadBackWithTheProjectsDefaultExtent()
    {
        var users = new LocalUsersRepository(db);
        var user = await users.SaveAndReturnUserAsync(new User { Username = "watch", LastLogin = DateTime.UtcNow });
        await users.SaveAndReturnUserAsync(new User { Username = "earlier", LastLogin = DateTime.UtcNow.AddDays(-1) });
        // The user with the latest LastLogin is returned, whatever the save order.
        Assert.Equal("watch", users.GetLastLoggedInUser()!.Username);

        // The default settings become the configuration the repository falls back on; the
        // null-forgiving operator only quiets the nullability warning.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(DefaultSettings.ListOfSettings!).Build();
        var clientProject = new FixedClientProject { ClientProjectUser = new ClientProjectUser(user.Id) { ProjectId = 7 } };
        var settings = new LocalUserSettingsRepository(db, configuration, new UserState { User = user }, clientProject, db.Logger<LocalUserSettingsRepository>());

        Assert.Equal(WatchfulModels.Utilities.Measurements.MeasurementUnits.Meters, settings.GetDefaultMeasurementUnit());
        await settings.SaveDarkMode(true);
        await settings.SaveDefaultExtent(new MRect(1, 2, 3, 4));

        Assert.True(settings.GetDarkMode());
        Assert.Equal(new MRect(1, 2, 3, 4).ToString(), settings.GetDefaultExtent().ToString());
        Assert.Equal("True", (await settings.GetUserSetting(user.Id, "DarkMode"))!.Value);
        // Only the two values saved here, dark mode and the extent, are stored for the user.
        Assert.Equal(2, (await settings.GetUserSettings(user)).Count);

        // The extent was saved while the project was 7; with project 8, the stub's project extent
        // is returned instead.
        clientProject.ClientProjectUser.ProjectId = 8;
        Assert.Equal(clientProject.GetExtentOfProject().ToString(), settings.GetDefaultExtent().ToString());
    }

    [Fact]
    public void ConnectionsAndEmailAddressesAreStored()
    {
        var serial = new LocalSerialPortConnectionRepository(db, db.Logger<LocalSerialPortConnectionRepository>());
        var tcp = new LocalTcpSocketConnectionRepository(db, db.Logger<LocalTcpSocketConnectionRepository>());
        var serialConnection = new SerialPortConnection("/dev/ttyUSB0", 4800) { Description = "GPS" };
        serial.Save(serialConnection);
        tcp.Save(new TcpSocketConnection(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 10110)));

        Assert.Equal("/dev/ttyUSB0", Assert.Single(serial.FetchAll()).Connection);
        // A TCP connection is listed as its address and port.
        Assert.Equal("127.0.0.1:10110", Assert.Single(tcp.FetchAll()).Connection);
        serial.Remove(serialConnection);
        Assert.Empty(serial.FetchAll());

        var emails = new LocalEmailAddressRepository(db);
        Assert.True(emails.TryAdd(new EmailAddress("ops@example.com", "Ops", true, false)));
        // A second add with the same address is refused, whatever its other values.
        Assert.False(emails.TryAdd(new EmailAddress("ops@example.com", "Ops again", true, false)));
        Assert.True(emails.TryUpdate(new EmailAddress("ops@example.com", "Ops", true, true)));
        // Updating an address that was never added fails.
        Assert.False(emails.TryUpdate(new EmailAddress("nobody@example.com", "", true, true)));
        Assert.Single(emails.GetSecondaryList());
    }

    [Fact]
    public async Task SpeciesListsAreSeededAndVesselsKeepTheirHistory()
    {
        // Each seeded species list is expected to start with an Unidentified entry.
        Assert.StartsWith("Unidentified", new LocalWhaleSpeciesRepository(db).GetEntityList().First().Name);
        Assert.StartsWith("Unidentified", new LocalTurtleSpeciesRepository(db).GetEntityList().First().Name);
        Assert.NotEmpty(new LocalBirdSpeciesRepository(db).GetEntityList());

        var history = new LocalVesselHistoryRepository(db, db.Logger<LocalVesselHistoryRepository>());
        var vessels = new LocalVesselsRepository(db, db.Logger<LocalVesselsRepository>(), history);
        // A vessel seen again arrives as a new object; it updates the stored row.
        await vessels.SaveAsync(new Vessel { MMSI = 235000001, Name = "TEST", Latitude = 50, Longitude = 1, DateTime = DateTime.UtcNow });
        await vessels.SaveAsync(new Vessel { MMSI = 235000001, Name = "RENAMED", Latitude = 50.1, Longitude = 1, DateTime = DateTime.UtcNow });

        Assert.Equal("RENAMED", (await vessels.GetEntityByMmsi(235000001))!.Name);
        // Two saves of one MMSI leave a single local-only vessel.
        Assert.Equal(1, await vessels.CountLocalOnlyEntities());
        // A second fix within a minute is not kept.
        Assert.Single(await history.GetEntityListByMmsiAsync(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1), 235000001));
    }

    /// <summary>
    /// Stub of the client project service: SetUser does nothing and every project gets the fixed
    /// extent 10, 20, 30, 40.
    /// </summary>
    private sealed class FixedClientProject : IClientProjectService
    {
        public ClientProjectUser? ClientProjectUser { get; set; }
        public Task SetUser(int userId) => Task.CompletedTask;
        public MRect? GetExtentOfProject() => new MRect(10, 20, 30, 40);
    }
}
