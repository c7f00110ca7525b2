/*
 * Dashboard panel for synchronization with the route "SynchronizationPage". Along with the base
 * login handling, it subscribes to synchronization-triggered events. While the panel is enabled,
 * it passes each event's sync service on to UpdateUserInterface.
 */
using WatchfulCore.Cloud;
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulAppMaui.ViewModels.DashboardPanelViewModels;
public class SynchronizationPanelViewModel : BasePanelViewModel
{
    #region Constructors

    public SynchronizationPanelViewModel(SyncService syncService, AppEventHub appEventHub) : base(appEventHub)
    {
        PanelTitle = "Synchronization";
        PanelDescription = "Synchronizing of data with the Cloud is done automatically in the background or manually";
        ShellUrl = "SynchronizationPage";
        // This subscription is registered after the base constructor has already registered the
        // login handler on the same hub.
        appEventHub.Subscribe<SynchronizationTriggeredEvent>(e => HandleSynchronizationTriggeredEvent(((SynchronizationTriggeredEvent)e).SyncService));
        this.syncService = syncService;
    }

    #endregion Constructors

    #region Public Properties
    public override string PanelTitle { get; init; }
    public override string PanelDescription { get; init; }
    public override string ShellUrl { get; init; }
    #endregion Public Properties

    #region Private Methods

    private void HandleSynchronizationTriggeredEvent(SyncService syncService)
    {
        // After a logged-out event sets IsPanelEnabled to false, synchronization triggers are
        // ignored until a logged-in event enables the panel again.
        if (IsPanelEnabled)
        {
            UpdateUserInterface(syncService);
        }
    }

    private void UpdateUserInterface(SyncService syncService)
    {
    }

    #endregion Private Methods
    private readonly SyncService syncService;
    protected override void PanelIsEnabled()
    {
        
    }
}
