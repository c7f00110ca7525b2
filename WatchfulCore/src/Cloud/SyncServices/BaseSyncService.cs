/*
 * Defines one sync job: an async run plus a display name.
 */
namespace WatchfulCore.Cloud.SyncServices;

public abstract class BaseSyncService
{
    public abstract Task ExecuteAsync(CancellationToken cancellationToken);

    public abstract string Description { get; }
}
