/*
 * Counts locally stored user-logged records still awaiting upload, marks a record as deleted and
 * pending upload, and filters a caller-supplied query by its deleted flag. Each method opens its
 * own context from the factory and disposes it on return, so calls share no state.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
  where T : BaseModel, IUserLoggable
{
  /// <summary>
  /// Narrowest count: a pending record must match the client, the project and the logger together.
  /// </summary>
  public virtual async Task<int> GetUnreadyCount(int clientId, int projectId, uint loggedByMmsi)
  {
    using var context = await dbContextFactory.CreateDbContextAsync();
    return await context.Set<T>().AsNoTracking()
      .Where(e => e.SyncState == SyncState.NotSynchronized)
      .Where(e => e.ClientId == clientId)
      .Where(e => e.ProjectId == projectId)
      .Where(e => e.LoggedByMmsi == loggedByMmsi)
      .Where(e => e.SyncState != SyncState.FromServer)
      .CountAsync();
  }

  public virtual async Task<int> GetUnsentCount(int projectId)
  {
    using var context = await dbContextFactory.CreateDbContextAsync();
    return await context.Set<T>().AsNoTracking()
      .Where(e => e.SyncState == SyncState.NotSynchronized)
      .Where(e => e.ProjectId == projectId)
      .Where(e => e.SyncState != SyncState.FromServer)
      .CountAsync();
  }
  
  public virtual async Task<int> GetUnsentCount(int projectId, uint loggedByMmsi)
  {
    using var context = await dbContextFactory.CreateDbContextAsync();
    return await context.Set<T>().AsNoTracking()
      .Where(e => e.SyncState == SyncState.NotSynchronized)
      .Where(e => e.ProjectId == projectId)
      .Where(e => e.LoggedByMmsi == loggedByMmsi)
      .Where(e => e.SyncState != SyncState.FromServer)
      .CountAsync();
  }

  
  public virtual async Task SaveDeletionToServerAsync(T value)
  {
    using var context = await dbContextFactory.CreateDbContextAsync();
    var query = context.Set<T>().Where(x => x.Guid == value.Guid);
    var record =  await query.FirstOrDefaultAsync();
    // A Guid with no stored match is silently ignored; a found record is kept rather than removed,
    // flagged deleted and pending so it counts as unsent again.
    if (record != null)
    {
      record.SyncState = SyncState.NotSynchronized;
      record.Deleted = true;
      await context.SaveChangesAsync();
    }
  }
  
  /// <summary>
  /// Applies no project filter itself, so the caller's query must already restrict by project;
  /// deleted rows are dropped unless getDeleted is true.
  /// </summary>
  public virtual async Task<List<T>> GetByProjectId(IQueryable<T> query, bool getDeleted = false)
  {
    if (getDeleted)
    {
      return await query.ToListAsync();
    }

    return await query.Where(x => !x.Deleted)
      .ToListAsync();
  }
}
