/*
 * Backs a synchronization page that shows how many records of each kind exist only on the device,
 * lets the user force a sync, and switches the vessel sync service on or off. GetLocalOnlyCounts
 * fills the count properties. It runs on a background task at construction, after
 * synchronization-triggered or client-project-changed events, after a forced sync, and on refresh.
 * The switch state is read from configuration on the main thread at construction and whenever
 * login status changes. Flipping the switch writes the new value to configuration and the settings
 * repository, then pauses or resumes the service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Text;
using WatchfulCore.Cloud;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Extensions;
using WatchfulModels.Wildlife;

#nullable disable

namespace WatchfulAppMaui.ViewModels;

public partial class SynchronizationViewModel : BaseViewModel
{
    /// <summary>
    /// The first call to VesselSyncServiceToggled only clears this flag and returns, so that call
    /// neither writes configuration nor pauses or resumes the service.
    /// </summary>
    private bool initialLoad = true;

    /// <summary>
    /// Each [ObservableProperty] field gets a generated property that raises change notifications.
    /// The counts stay at 0 until a load finishes, and they keep their old values whenever own
    /// vessel or client project data is missing.
    /// </summary>
    [ObservableProperty]
    private int localOnlyVesselsCount;

    /// <summary>
    /// Mirrors the VesselSyncService configuration value and drives the switch shown on the page.
    /// </summary>
    [ObservableProperty]
    private bool isVesselSyncServiceEnabled;

    [ObservableProperty]
    private int localOnlyLoggedVesselsCount;

    [ObservableProperty]
    private int localOnlyFishingGearCount;

    [ObservableProperty]
    private int localOnlyWildlifeCount;

    [ObservableProperty]
    private int localOnlyWeatherEventsCount;

    [ObservableProperty]
    private int localOnlyVesselStatusCount;

    [ObservableProperty]
    private int localOnlyCommunicationsCount;

    [ObservableProperty]
    private int localOnlyHealthSafetyEnvironmentEventCount;

    [ObservableProperty]
    private int localOnlyTripCount;

    [ObservableProperty]
    private int localOnlyTotalCount;

    private const string pageTitle = "Synchronization";

    private readonly OwnVesselService ownVesselService;
    private readonly IClientProjectService clientProjectService;
    private readonly IConfiguration configuration;
    private readonly ILogger<SynchronizationViewModel> logger;
    private readonly SyncService syncService;
    private readonly LocalUserSettingsRepository localUserSettingsRepository;
    private readonly LocalVesselsRepository localVesselsRepository;
    private readonly LocalFishingGearRepository localFishingGearRepository;
    private readonly LocalWildlifeRepository localWildlifeRepository;
    private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
    private readonly LocalWeatherEventsRepository localWeatherEventsRepository;
    private readonly LocalVesselStatusRepository localVesselStatusRepository;
    private readonly LocalCommunicationsRepository localCommunicationsRepository;
    private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;
    private readonly LocalTripRepository localTripRepository;

    public SynchronizationViewModel(UserState userState,
                                    OwnVesselService ownVesselService,
                                    IClientProjectService clientProjectService,
                                    IConfiguration configuration,
                                    ILogger<SynchronizationViewModel> logger,
                                    DataStreamReaderManager dataStreamReaderManager,
                                    SyncService syncService,
                                    LocalUserSettingsRepository localUserSettingsRepository,
                                    LocalVesselsRepository localVesselsRepository,
                                    LocalFishingGearRepository localFishingGearRepository,
                                    LocalWildlifeRepository localWildlifeRepository,
                                    LocalLoggedVesselsRepository localLoggedVesselsRepository,
                                    LocalWeatherEventsRepository localWeatherEventsRepository,
                                    LocalVesselStatusRepository localVesselStatusRepository,
                                    LocalCommunicationsRepository localCommunicationsRepository,
                                    LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository,
                                    LocalTripRepository localTripRepository,
                                    AppEventHub appEventHub) :
                                    base(userState, dataStreamReaderManager, appEventHub, pageTitle)
    {
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;
        this.configuration = configuration;
        this.logger = logger;
        this.syncService = syncService;
        this.localUserSettingsRepository = localUserSettingsRepository;
        this.localVesselsRepository = localVesselsRepository;
        this.localFishingGearRepository = localFishingGearRepository;
        this.localWildlifeRepository = localWildlifeRepository;
        this.localLoggedVesselsRepository = localLoggedVesselsRepository;
        this.localWeatherEventsRepository = localWeatherEventsRepository;
        this.localVesselStatusRepository = localVesselStatusRepository;
        this.localCommunicationsRepository = localCommunicationsRepository;
        this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
        this.localTripRepository = localTripRepository;

        // The handlers ignore the event payloads; each event only triggers a reload of counts or
        // switch state.
        appEventHub.Subscribe<SynchronizationTriggeredEvent>(e => HandleSynchronizationTriggeredEvent());
        appEventHub.Subscribe<ClientProjectStateChanged>(e => HandleClientProjectStateChanged());
        appEventHub.Subscribe<LoggedInStatusChangedEvent>(e => HandleLoggedInStatusChangedEvent());

        GetSyncServicesStates();

        // The constructor does not wait for this task, so it returns before any counts arrive.
        Task.Run(GetLocalOnlyCounts);
    }

    private void HandleLoggedInStatusChangedEvent()
    {
        GetSyncServicesStates();
    }

    private void GetSyncServicesStates()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Reads the VesselSyncService key and passes true as the fallback argument to GetBool.
            // The assignment is dispatched to the main thread because it updates a bound property.
            IsVesselSyncServiceEnabled = configuration.GetBool("VesselSyncService", true);
        });
    }

    private void HandleClientProjectStateChanged()
    {
        // The reload starts only when the event is handled on the main thread. An event delivered
        // on any other thread leaves the counts unchanged.
        if (MainThread.IsMainThread)
        {
            Task.Run(GetLocalOnlyCounts);
        }
    }

    private void HandleSynchronizationTriggeredEvent()
    {
        if (MainThread.IsMainThread)
        {
            Task.Run(GetLocalOnlyCounts);
        }
    }

    private async Task GetLocalOnlyCounts()
    {
        // All three values must be present, otherwise nothing is counted. For example, with no own
        // vessel set, MMSI is null and every count keeps its previous value.
        uint? ownVesselMmsi = ownVesselService.OwnVessel?.MMSI;
        int? projectId = clientProjectService.ClientProjectUser?.ProjectId;
        int? clientId = clientProjectService.ClientProjectUser?.ClientId;
        if (ownVesselMmsi.HasValue && projectId.HasValue && clientId.HasValue)
        {
            // The vessel count takes no client, project or MMSI filter, unlike the other queries.
            // The counts are awaited one after another, and each property updates as soon as its
            // own query returns. When this method runs through Task.Run, these assignments happen
            // off the main thread.
            LocalOnlyVesselsCount = await localVesselsRepository.CountLocalOnlyEntities();
            LocalOnlyLoggedVesselsCount = await localLoggedVesselsRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyFishingGearCount = await localFishingGearRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyWildlifeCount = await localWildlifeRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyWeatherEventsCount = await localWeatherEventsRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyVesselStatusCount = await localVesselStatusRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyCommunicationsCount = await localCommunicationsRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyHealthSafetyEnvironmentEventCount = await localHealthSafetyEnvironmentEventRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
            LocalOnlyTripCount = await localTripRepository.CountLocalOnlyEntities(clientId.Value, projectId.Value, ownVesselMmsi.Value);
        }
    }

    /// <summary>
    /// Because the method takes a CancellationToken, the toolkit generates a SynchronizeCommand
    /// that can be cancelled and passes the token through to ForceExecute.
    /// </summary>
    [RelayCommand]
    public async Task Synchronize(CancellationToken cancellationToken)
    {
        // ForceExecute runs on the thread pool and returns one state entry per sync service, and
        // the report below lists these entries.
        var states = await Task.Run(() => syncService.ForceExecute(cancellationToken));

        // The counts are reloaded after the sync so the page shows what is still only on the
        // device.
        await GetLocalOnlyCounts();

        StringBuilder status = new StringBuilder();
        status.AppendLine("Synchronization complete.");
        // The report starts with "Synchronization complete." followed by one line per entry in the
        // form key, colon, value, period. For example, two states produce three lines in total.
        foreach (var sync in states)
        {
            status.AppendLine($"{sync.Key}: {sync.Value}.");
        }

        // The alert is not awaited, so the command completes before the user dismisses it. If
        // there is no current application or main page, no alert is shown.
        Application.Current?.MainPage?.DisplayAlert(pageTitle, status.ToString(), "OK");
    }


    [RelayCommand]
    public async Task RefreshLocalEntities()
    {
        await GetLocalOnlyCounts();
    }

    [RelayCommand]
    public async Task VesselSyncServiceToggled(bool value)
    {
        if (initialLoad)
        {
            initialLoad = false;
            return;
        }

        // IsBusy stays true for the half-second pause and for the whole save and pause or resume
        // sequence.
        IsBusy = true;

        await Task.Delay(TimeSpan.FromSeconds(0.5));

        try
        {
            // The in-memory configuration is updated first, so a later GetSyncServicesStates reads
            // the new value even before the setting is persisted.
            configuration["VesselSyncService"] = value.ToString();
            await localUserSettingsRepository.SaveSyncServiceStatus("VesselSyncService", value);

            // True resumes the VesselSyncService and false pauses it, using the same key that was
            // just written to configuration.
            if (value)
            {
                await syncService.ResumeSyncService("VesselSyncService");
            }
            else
            {
                await syncService.PauseSyncService("VesselSyncService");
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error while toggling VesselSyncService");
            Application.Current?.MainPage?.DisplayAlert("Error", $"Something went wrong, please try again", "OK");
        }
        finally
        {
            // IsBusy is cleared on both success and failure, so the page never stays in the busy
            // state.
            IsBusy = false;
        }
    }
}
