/*
 * Builds the core intake services as singletons over a temporary SQLite database, starts them in
 * order and tears them down after each test. A database passed in is shared and left open, so two
 * hosts can run one after the other on the same file. A database made here is disposed with the
 * host. The client project service is a settable object whose ClientProjectUser a test assigns
 * directly.
 */
using Mapsui;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using WatchfulCore.DataInput;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Settings;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreIntake;

/// <summary>
/// The intake services wired and started as the app's MapPage starts them, on a temporary local
/// database.
/// </summary>
public sealed class CoreIntakeHost : IDisposable
{
    public TempLocalDatabase Database { get; }
    private readonly bool ownsDatabase;
    public ServiceProvider Services { get; }
    public FixedClientProject ClientProject { get; } = new();

    public CoreIntakeHost(TempLocalDatabase? database = null)
    {
        // Only a database this host made is disposed at the end; a database passed in outlives the
        // host.
        ownsDatabase = database is null;
        Database = database ?? new TempLocalDatabase();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(DefaultSettings.ListOfSettings!).Build());
        services.AddSingleton<IDbContextFactory<LocalSqliteDbContext>>(Database);
        services.AddSingleton<IClientProjectService>(ClientProject);
        services.AddSingleton<LocalVesselHistoryRepository>();
        services.AddSingleton<LocalVesselsRepository>();
        services.AddSingleton<LocalTcpSocketConnectionRepository>();
        services.AddSingleton<LocalSerialPortConnectionRepository>();
        services.AddSingleton<AppEventHub>();
        services.AddSingleton<DataStreamEventHub>();
        services.AddSingleton<OwnVesselService>();
        services.AddSingleton<AisEntitiesService>();
        services.AddSingleton<ArpaEntitiesService>();
        services.AddSingleton<StreamDataProcessor>();
        services.AddSingleton<DataStreamReaderManager>();
        Services = services.BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// The two event hubs start first, then the stream processor and the AIS and ARPA services. The
    /// own vessel service starts last, with the MMSI passed in.
    /// </summary>
    public CoreIntakeHost Start(uint ownVesselMmsi)
    {
        Get<AppEventHub>().Start();
        Get<DataStreamEventHub>().Start();
        Get<StreamDataProcessor>().Start();
        Get<AisEntitiesService>().Start();
        Get<ArpaEntitiesService>().Start();
        Get<OwnVesselService>().Start(ownVesselMmsi);
        return this;
    }

    /// <summary>
    /// Polls until the condition holds, as the services work on their own threads.
    /// </summary>
    public static async Task<bool> Eventually(Func<bool> condition, int seconds = 20)
    {
        // Checks every 100 ms, up to seconds × 10 times, so the default of 20 gives 200 polls. The
        // final check after the loop decides the result.
        for (var i = 0; i < seconds * 10 && !condition(); i++)
            await Task.Delay(100);
        return condition();
    }

    public void Dispose()
    {
        // The reader manager is disposed before the hub's channel is completed and the container
        // is disposed.
        Get<DataStreamReaderManager>().Dispose();
        // The simulator's reader has no stop: what it still sends ends at the closed hub.
        Get<DataStreamEventHub>().Events.Writer.TryComplete();
        Services.Dispose();
        if (ownsDatabase)
            Database.Dispose();
    }

    /// <summary>
    /// Always reports no project extent and ignores SetUser; only ClientProjectUser carries state.
    /// </summary>
    public sealed class FixedClientProject : IClientProjectService
    {
        public ClientProjectUser? ClientProjectUser { get; set; }
        public Task SetUser(int userId) => Task.CompletedTask;
        public MRect? GetExtentOfProject() => null;
    }
}
