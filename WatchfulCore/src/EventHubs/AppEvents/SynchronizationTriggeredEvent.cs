/*
 * App event carrying the SyncService whose synchronization was triggered.
 */
namespace WatchfulCore.EventHubs.AppEvents
{
    public record SynchronizationTriggeredEvent(Cloud.SyncService SyncService) : BaseAppEvent();
}
