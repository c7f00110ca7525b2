/*
 * Builds a dependency-injection container that holds the core's local and cloud repositories, sync
 * services, event hubs and user services as singletons. It uses a per-test local SQLite factory
 * and the shared cloud database factory, then starts the app event hub. The static constructor
 * starts the SignInStandIn server once per process and publishes its address through
 * WATCHFUL_API_URL before any instance is built. Every log message from every category goes into
 * one concurrent queue, which WaitForLogAsync polls and Logged checks. Dispose cancels the user's
 * services and completes the event channel before it disposes the container.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SignInServer;
using WatchfulCloudPostgresDatabase;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Cloud;
using WatchfulCore.Cloud.Download.Services;
using WatchfulCore.Cloud.SyncServices;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.ProjectAreas;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulLocalSqliteDatabase;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Settings;
using WatchfulTests.CloudDatabase;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

/// <summary>
/// The core's services registered as MauiProgram registers them, on a temporary local database,
/// the test cloud database and the sign-in stand-in, with the app event hub started as MapLoaded
/// does. The log lines are kept for the tests to wait on.
/// </summary>
public sealed class CoreApp : IDisposable
{
    /// <summary>The sign-in stand-in, started before the first app; RestApiService reads its address once.</summary>
    public static readonly string ApiUrl;

    /// <summary>
    /// Runs once per process, before the first CoreApp is constructed or ApiUrl is read; nothing
    /// here stops the server, so every later app in the run uses the same one.
    /// </summary>
    static CoreApp() => ApiUrl = StartSignInStandIn();

    /// <summary>
    /// The credentials that SignInAsync sends on every sign-in.
    /// </summary>
    public const string Username = "watchkeeper", Password = "watch-1234";
    /// <summary>
    /// Sent at sign-in as the own vessel, and stamped by the tests as LoggedByMmsi on cloud
    /// records.
    /// </summary>
    public const uint Mmsi = 257123450;

    /// <summary>
    /// Built once in the constructor; every type is a singleton, so each Get of one type returns
    /// the same instance for this app's life.
    /// </summary>
    private readonly ServiceProvider services;
    /// <summary>
    /// Acts as both the logger provider and the logger for every category, so all messages from
    /// this app end up in one queue.
    /// </summary>
    private readonly LogLines log = new();

    public CoreApp(TempLocalDatabase localDatabase)
    {
        // Holds only the default settings as in-memory key/value pairs; the null-forgiving
        // operator only silences the nullable warning.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(DefaultSettings.ListOfSettings!).Build();
        // Instances from outside are registered directly: the test's own local factory gives each
        // app separate local data, while the static cloud factory is shared by all apps.
        var collection = new ServiceCollection()
            .AddLogging(logging => logging.AddProvider(log))
            .AddSingleton<IConfiguration>(configuration)
            .AddSingleton<IDbContextFactory<LocalSqliteDbContext>>(localDatabase)
            .AddSingleton<IDbContextFactory<CloudPostgresDbContext>>(CloudDb.Factory)
            .AddSingleton<IClientProjectService, ClientProjectService>();
        // Each concrete type is registered as its own singleton, so their constructor dependencies
        // are resolved from this same list plus the instances above.
        foreach (var type in new[]
        {
            typeof(LocalUserSettingsRepository), typeof(LocalClientsRepository), typeof(LocalProjectsRepository), typeof(LocalUsersRepository),
            typeof(LocalFishingGearRepository), typeof(LocalWeatherEventsRepository), typeof(LocalHealthSafetyEnvironmentEventRepository),
            typeof(LocalGuardAreasRepository), typeof(LocalBoundaryAreasRepository), typeof(LocalSurveyLinesRepository), typeof(LocalProjectPointsRepository),
            typeof(LocalVesselHistoryRepository), typeof(LocalLoggedVesselsRepository), typeof(LocalCommunicationsRepository), typeof(LocalVesselsRepository),
            typeof(LocalVesselStatusRepository), typeof(LocalTripRepository), typeof(LocalWildlifeRepository), typeof(LocalClientProjectUsersRepository),
            typeof(ProjectsRepository), typeof(GuardAreasRepository), typeof(ProjectPointsRepository), typeof(BoundaryAreasRepository), typeof(FishingGearRepository),
            typeof(LoggedVesselsRepository), typeof(CommunicationsRepository), typeof(SurveyLinesRepository), typeof(TripRepository), typeof(VesselStatusRepository),
            typeof(VesselsRepository), typeof(WildlifeRepository), typeof(WeatherEventsRepository), typeof(HealthSafetyEnvironmentEventRepository),
            typeof(UserState), typeof(DataStreamEventHub), typeof(AppEventHub), typeof(UsersController), typeof(TokenGenerationService), typeof(SyncService),
            typeof(FishingGearSyncService), typeof(VesselSyncService), typeof(LoggedVesselSyncService), typeof(CommunicationSyncService), typeof(WildlifeSyncService),
            typeof(TripSyncService), typeof(VesselStatusSyncService), typeof(WeatherEventSyncService), typeof(HealthSafetyEnvironmentEventSyncService),
            typeof(ProjectAreasService), typeof(ProjectAreaDownloadService<GuardArea>), typeof(ProjectAreaDownloadService<SurveyLine>),
            typeof(ProjectAreaDownloadService<ProjectPoint>), typeof(ProjectAreaDownloadService<BoundaryArea>), typeof(OwnVesselService),
        })
        {
            collection.AddSingleton(type);
        }
        // ValidateOnBuild checks every registration's constructor dependencies here, so a type
        // missing from the list throws at build rather than at the first Get.
        services = collection.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        // Started before the constructor returns, so the hub is already running when a test
        // subscribes or signs in.
        Get<AppEventHub>().Start();
    }

    /// <summary>
    /// Only types registered in the constructor resolve; any other T makes GetRequiredService throw
    /// InvalidOperationException.
    /// </summary>
    public T Get<T>() where T : notnull => services.GetRequiredService<T>();

    /// <summary>Signs in as LoginViewModel.Login does.</summary>
    public async Task<User> SignInAsync(Action<User>? change = null)
    {
        // An exception from TrySignIn propagates to the test, and UsersController is not called.
        var user = new User(await RestApiService.TrySignIn(Username, Password, Mmsi));
        // The hook runs before Login, so a test can alter the user, for example by giving it an
        // expired token, and the controller receives the altered user.
        change?.Invoke(user);
        await Get<UsersController>().Login(user);
        return user;
    }

    /// <summary>Waits until a log line holds the text.</summary>
    public async Task WaitForLogAsync(string text, int seconds = 60)
    {
        // The deadline is in UTC; with the default of 60 it is now plus one minute, and the log is
        // checked every 100 ms until then.
        var until = DateTime.UtcNow.AddSeconds(seconds);
        // Enumerating a ConcurrentQueue reads a snapshot, so lines that other threads add during a
        // check are seen on a later pass.
        while (!log.Any(line => line.Contains(text)))
        {
            // The check runs before the delay, so a wait of zero seconds fails on the first miss.
            Assert.True(DateTime.UtcNow < until, $"No log line with '{text}' in {seconds} s.");
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Checks once without waiting, which lets a test assert that a line was never written.
    /// </summary>
    public bool Logged(string text) => log.Any(line => line.Contains(text));

    /// <summary>
    /// The cancellation and channel completion run before services.Dispose, while the singletons
    /// they go through still exist; TryComplete returns false instead of throwing if the channel is
    /// already complete.
    /// </summary>
    public void Dispose()
    {
        Get<UsersController>().CancelUserSensitiveServices();
        Get<AppEventHub>().Events.Writer.TryComplete();
        services.Dispose();
    }

    /// <summary>
    /// Port 0 lets the operating system pick a free port, and the bound address is read back from
    /// app.Urls.
    /// </summary>
    private static string StartSignInStandIn()
    {
        // The users file is expected beside the test binaries.
        var settings = SignInSettings.Load(Path.Combine(AppContext.BaseDirectory, "signin-users.json"));
        // Blocks on the async start because this runs from a static constructor, which cannot
        // await.
        var app = SignInStandIn.StartAsync("http://127.0.0.1:0", settings).GetAwaiter().GetResult();
        // The trailing slash is added so that relative request paths join under the address.
        string url = app.Urls.First() + "/";
        // Set for this process before any CoreApp is built.
        Environment.SetEnvironmentVariable("WATCHFUL_API_URL", url);
        return url;
    }

    /// <summary>
    /// Stores only the formatted message; level, category, event id and scopes are not kept.
    /// </summary>
    private sealed class LogLines : ConcurrentQueue<string>, ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        /// <summary>
        /// Every level passes, including Trace and Debug, so a line logged at any level can be
        /// waited on.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) =>
            Enqueue(formatter(state, exception));
        /// <summary>
        /// Nothing to release, and the collected lines stay readable afterwards.
        /// </summary>
        public void Dispose() { }
    }
}
