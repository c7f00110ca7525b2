using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SmtpServer;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulHost;
using WatchfulLocalSqliteDatabase;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Connections;
using WatchfulTests.CoreSync;

namespace WatchfulTests.App;

/// <summary>
/// One running app for the app tests, started as the Windows head starts it (through the host
/// stand-in) on a fresh app-data folder, with the sign-in and SMTP stand-ins and a saved TCP
/// connection and signed-in user left by an earlier run.
/// </summary>
public sealed class RunningApp : IDisposable
{
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("watchful-app").FullName;
    public string SavedFilesFolder { get; }
    public SmtpStandIn Smtp { get; }
    public TcpListener NmeaSource { get; } = new(IPAddress.Loopback, 0);
    public ConcurrentQueue<string> LogLines { get; } = new();
    public HostedApp Host { get; }

    /// <summary>
    /// What the NMEA source behind the saved connection sends every half second to each reader
    /// that connects, so the reopened reader never falls silent.
    /// </summary>
    public ConcurrentQueue<string> NmeaSentences { get; } = new();

    private readonly CancellationTokenSource stopFeeding = new();

    public RunningApp()
    {
        _ = CoreApp.ApiUrl;
        // The app's services reach the cloud database that WATCHFUL_CLOUD_DB names, with its schema.
        _ = CloudDatabase.CloudDb.Factory;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        SavedFilesFolder = Directory.CreateDirectory(Path.Combine(DataFolder, "saved")).FullName;
        Environment.SetEnvironmentVariable("WATCHFUL_FILESAVER_FOLDER", SavedFilesFolder);
        Smtp = new SmtpStandIn(Path.Combine(DataFolder, "mail"));
        Smtp.Start();
        Environment.SetEnvironmentVariable("WATCHFUL_SMTP_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("WATCHFUL_SMTP_PORT", Smtp.Port.ToString());

        NmeaSource.Start();
        _ = Task.Run(FeedAsync);
        var database = new AppDatabase(Path.Combine(DataFolder, "Watchful", "database.db3"));
        new LocalTcpSocketConnectionRepository(database, NullLogger<LocalTcpSocketConnectionRepository>.Instance)
            .Save(new TcpSocketConnection((IPEndPoint)NmeaSource.LocalEndpoint) { Description = "bridge" });
        var user = new User(WatchfulCore.Services.RestApiService.TrySignIn(CoreApp.Username, CoreApp.Password, CoreApp.Mmsi).GetAwaiter().GetResult());
        new LocalUsersRepository(database).SaveAndReturnUser(user);

        Host = HostedApp.Start(LogLines.Enqueue);
    }

    public T Get<T>() where T : notnull => Host.MauiApp.Services.GetRequiredService<T>();

    /// <summary>Runs work on the app's main thread and waits for it.</summary>
    public T OnMainThread<T>(Func<T> work) => Host.Dispatcher.Invoke(work);

    /// <summary>Polls until the condition holds, as the app works on its own threads.</summary>
    public static async Task<bool> Eventually(Func<bool> condition, int seconds = 30)
    {
        for (var i = 0; i < seconds * 10 && !condition(); i++)
            await Task.Delay(100);
        return condition();
    }

    private async Task FeedAsync()
    {
        while (!stopFeeding.IsCancellationRequested)
        {
            var client = await NmeaSource.AcceptTcpClientAsync(stopFeeding.Token);
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    try
                    {
                        while (!stopFeeding.IsCancellationRequested)
                        {
                            var batch = string.Concat(NmeaSentences.Select(s => s + "\r\n"));
                            await client.GetStream().WriteAsync(System.Text.Encoding.ASCII.GetBytes(batch.Length > 0 ? batch : "\r\n"), stopFeeding.Token);
                            await Task.Delay(500, stopFeeding.Token);
                        }
                    }
                    catch (Exception) when (stopFeeding.IsCancellationRequested || !client.Connected)
                    {
                    }
                    catch (IOException)
                    {
                    }
                }
            });
        }
    }

    public void Dispose()
    {
        stopFeeding.Cancel();
        Get<WatchfulCore.Users.UsersController>().CancelUserSensitiveServices();
        Host.Stop();
        Smtp.Dispose();
        NmeaSource.Stop();
    }

    private sealed class AppDatabase(string path) : IDbContextFactory<LocalSqliteDbContext>
    {
        public LocalSqliteDbContext CreateDbContext() => new(path);
    }
}

[CollectionDefinition(nameof(AppCollection), DisableParallelization = true)]
public class AppCollection : ICollectionFixture<RunningApp>;
