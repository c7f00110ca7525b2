using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WatchfulCore.Cloud.SyncServices;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;
using WatchfulModels.Extensions;

namespace WatchfulCore.Cloud;

/// <summary>
/// Runs every active sync service in rounds. The first round starts after 20 s, and each later
/// round starts 240 s after the previous one ends. The wait inside a round is capped at 60 s.
/// </summary>
public class SyncService
{
    private const uint secondsBeforeStartingService = 20;
    private const uint secondsBetweenSynchronization = 240;
    private const uint secondsSynchronizationTimeout = 60;

    private readonly ILogger<SyncService> logger;
    private readonly UserState userState;
    private readonly AppEventHub appEventHub;
    private readonly IConfiguration configuration;

    private readonly List<BaseSyncService> syncServices = new();
    /// <summary>
    /// The key is the sync service's class name, and the bool says whether that service takes part
    /// in each round.
    /// </summary>
    private ConcurrentDictionary<string, KeyValuePair<BaseSyncService, bool>> syncServiceStates = new();

    private Task mainTask = Task.CompletedTask;
    private CancellationTokenSource internalTokenSource = new();
    private CancellationToken externalToken = CancellationToken.None;
    private CancellationTokenSource linkedTokenSource = new();
    private readonly SemaphoreSlim restartGate = new(1, 1);

    public SyncService(
        ILogger<SyncService> logger,
        UserState userState,
        AppEventHub appEventHub,
        VesselSyncService vesselSyncService,
        FishingGearSyncService fishingGearSyncService,
        LoggedVesselSyncService loggedVesselSyncService,
        CommunicationSyncService communicationSyncService,
        WildlifeSyncService wildlifeSyncService,
        WeatherEventSyncService weatherEventSyncService,
        TripSyncService tripSyncService,
        VesselStatusSyncService vesselStatusSyncService,
        HealthSafetyEnvironmentEventSyncService healthSafetyEnvironmentEventSyncService,
        IConfiguration configuration)
    {
        this.logger = logger;
        this.userState = userState;
        this.appEventHub = appEventHub;
        this.configuration = configuration;

        syncServices = new List<BaseSyncService>
        {
            vesselSyncService, fishingGearSyncService, loggedVesselSyncService, communicationSyncService,
            wildlifeSyncService, weatherEventSyncService, tripSyncService, vesselStatusSyncService,
            healthSafetyEnvironmentEventSyncService
        };
    }

    /// <summary>
    /// This is rebuilt on every Start. The configuration key is the class name, and a missing key
    /// means active.
    /// </summary>
    private void AddSyncServices(List<BaseSyncService> syncServices)
    {
        syncServiceStates.Clear();

        foreach (var syncService in syncServices)
        {
            var key = syncService.GetType().Name;
            var value = configuration.GetBool(key, true);
            syncServiceStates.TryAdd(key, new KeyValuePair<BaseSyncService, bool>(syncService, value));
        }
    }

    public void Start(CancellationToken externalToken)
    {
        AddSyncServices(syncServices);

        this.externalToken = externalToken;
        internalTokenSource = new CancellationTokenSource();

        var internalToken = internalTokenSource.Token;
        StartMainTask(externalToken, internalToken);
    }

    private void StartMainTask(CancellationToken externalToken, CancellationToken internalToken)
    {
        // Cancelling either the caller's token or the internal one stops the loop. Restart uses
        // the internal one.
        linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(externalToken, internalToken);

        mainTask = Task.Run(async () =>
        {
            logger.LogInformation("Automatic Synchronization Service is starting...");

            // Both delays throw on cancellation using the same token that is passed to Task.Run,
            // so mainTask usually ends Canceled. Restart waits for it to end in any state.
            await Task.Delay(TimeSpan.FromSeconds(secondsBeforeStartingService), linkedTokenSource.Token)
                .ConfigureAwait(true);

            while (!linkedTokenSource.Token.IsCancellationRequested)
            {
                var user = userState.User;
                // With no user or an invalid token, the round is skipped but the 240 s wait still
                // follows.
                if (user == null)
                {
                    logger.LogInformation("[SyncService] - User is not logged in. Unable to synchronize.");
                }
                else if (!user.IsTokenValid)
                {
                    logger.LogInformation("[SyncService] - User's token is not valid. Unable to synchronize.");
                }
                else
                {
                    await ExecuteSynchronizationTasks(linkedTokenSource.Token)
                        .ConfigureAwait(true);
                }


                await Task.Delay(TimeSpan.FromSeconds(secondsBetweenSynchronization), linkedTokenSource.Token)
                    .ConfigureAwait(true);
            }
        }, linkedTokenSource.Token);
    }

    private async Task ExecuteSynchronizationTasks(CancellationToken cancellationToken)
    {
        var tasks = new List<Task>();

        foreach (var syncService in syncServiceStates.Values.Where(x => x.Value).Select(x => x.Key))
        {
            // Each service runs on its own task and logs its own failure, so one failing service
            // does not stop the others.
            tasks.Add(Task.Run(async () =>
            {
                try
                {
                    await syncService.ExecuteAsync(cancellationToken).ConfigureAwait(true);
                }
                catch (Exception e)
                {
                    logger.LogWarning("[" + syncService.GetType().Name + "]: " + e.Message);
                }
            }, cancellationToken));
        }

        // This blocks for up to 60 s. Services still running after that keep going, and the event
        // below is raised regardless.
        Task.WhenAll(tasks).Wait(TimeSpan.FromSeconds(secondsSynchronizationTimeout), cancellationToken);
        await appEventHub.Events.Writer.WriteAsync(new SynchronizationTriggeredEvent(this));
    }

    public List<KeyValuePair<string, bool>> GetActiveSyncServices()
    {
        return syncServiceStates.Select(x => new KeyValuePair<string, bool>(x.Key, x.Value.Value)).ToList();
    }

    public bool IsSyncServiceActive(string key)
    {
        return syncServiceStates.TryGetValue(key, out var service) && service.Value;
    }

    public async Task<bool> ResumeSyncService(string key)
    {
        // Returns false without any change when shutdown was requested, no user is logged in, or
        // the key is unknown.
        if (externalToken.IsCancellationRequested || !userState.IsLoggedIn) return false;

        if (syncServiceStates.TryGetValue(key, out var serviceValue))
        {
            logger.LogInformation("[SyncService] - Resuming [" + key + "].");

            // The update applies only if the entry is unchanged since it was read, but the method
            // restarts and returns true either way.
            syncServiceStates.TryUpdate(key, new KeyValuePair<BaseSyncService, bool>(serviceValue.Key, true),
                serviceValue);

            await Restart();
            return true;
        }

        return false;
    }

    public async Task<bool> PauseSyncService(string key)
    {
        // Uses the same guards and return rules as ResumeSyncService.
        if (externalToken.IsCancellationRequested || !userState.IsLoggedIn) return false;

        if (syncServiceStates.TryGetValue(key, out var serviceValue))
        {
            logger.LogInformation("[SyncService] - Pausing [" + key + "].");

            syncServiceStates.TryUpdate(key, new KeyValuePair<BaseSyncService, bool>(serviceValue.Key, false),
                serviceValue);

            await Restart();
            return true;
        }

        return false;
    }

    private async Task Restart()
    {
        // One restart at a time, so a second caller cancels the loop that the first one started.
        await restartGate.WaitAsync();
        try
        {
            // Ends the current loop, and waits for it to end however it ends before the sources
            // are disposed.
            internalTokenSource.Cancel();

            while (!mainTask.IsCompleted)
            {
                await Task.Delay(500);
            }

            internalTokenSource.Dispose();
            linkedTokenSource.Dispose();
            mainTask.Dispose();

            logger.LogInformation("Restarting Automatic Synchronization Service...");
            // Start reuses the stored external token, so the caller's shutdown also stops the new
            // loop.
            await Task.Run(() => { Start(externalToken); });
        }
        finally
        {
            restartGate.Release();
        }
    }

    /// <summary>
    /// Runs every active service once, outside the cycle, and maps each Description to a result
    /// text. Descriptions must be distinct, or ToDictionary throws.
    /// </summary>
    public Dictionary<string, string> ForceExecute(CancellationToken cancellationToken)
    {
        var tasks = new List<Task<KeyValuePair<string, string>>>();

        foreach (var syncService in syncServiceStates.Values.Where(x => x.Value).Select(x => x.Key))
        {
            tasks.Add(Task.Run(async () =>
            {
                try
                {
                    await syncService.ExecuteAsync(cancellationToken).ConfigureAwait(true);
                }
                catch (Exception e)
                {
                    logger.LogWarning("[" + syncService.GetType().Name + "]: " + e.Message);
                    return new KeyValuePair<string, string>(syncService.Description, "Synchronization failed");
                }

                return new KeyValuePair<string, string>(syncService.Description, "Synchronization successful");
            }, cancellationToken));
        }

        Task.WhenAll(tasks).Wait(TimeSpan.FromSeconds(secondsSynchronizationTimeout), cancellationToken);

        // TryWrite does not wait. If the channel cannot take the event at once, it returns false
        // and the event is not sent.
        appEventHub.Events.Writer.TryWrite(new SynchronizationTriggeredEvent(this));
        return tasks.Select(x => x.Result).ToDictionary(x => x.Key, x => x.Value);
    }
}
