/*
 * Lists logged records of one entity type for a date range, and holds the lock and lazily made
 * context that the rest of the class shares. Each GetEntityList overload opens its own context
 * from dbContextFactory and disposes it on return, so these reads never touch the shared one. The
 * overloads narrow by project, then also by client and by logger MMSI, as their parameters give.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

/// <summary>
/// The table's shared context, which is only used under tableLock, and the synchronous
/// counterparts of the date-range lists in the ScopedLists part.
/// </summary>
public abstract partial class LocalUserLoggableRepository<T> where T : BaseModel, IUserLoggable
{
    /// <summary>
    /// One lock per repository instance.
    /// </summary>
    private readonly TableLock tableLock = new();
    private LocalSqliteDbContext? sharedDbContext;

    protected LocalSqliteDbContext DbContext => sharedDbContext ??= dbContextFactory.CreateDbContext();

    public virtual List<T> GetEntityList(DateTime startDate, DateTime endDate, int projectId, bool getDeleted = false)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        // Both ends of the date range are inclusive, and AsNoTracking hands back detached rows. A
        // deleted row at endDate is kept only when getDeleted is true, and a row in
        // TransferComplete is dropped whatever the flags.
        return dbContext.Set<T>().AsNoTracking()
            .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ProjectId == projectId && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
            .ToList();
    }

    public virtual List<T> GetEntityList(DateTime startDate, DateTime endDate, int clientId, int projectId, bool getDeleted = false)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        return dbContext.Set<T>().AsNoTracking()
            .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ClientId == clientId && e.ProjectId == projectId && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
            .ToList();
    }

    public virtual List<T> GetEntityList(DateTime startDate, DateTime endDate, int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        return dbContext.Set<T>().AsNoTracking()
            .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ClientId == clientId && e.ProjectId == projectId && e.LoggedByMmsi == loggedByMmsi && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
            .ToList();
    }
}
