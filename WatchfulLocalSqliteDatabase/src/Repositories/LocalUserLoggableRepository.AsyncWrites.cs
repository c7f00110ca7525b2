/*
 * Writes user-logged records to the local SQLite store and reads back those not yet synchronized.
 * Each write opens a short-lived context, sets SyncState to NotSynchronized, and looks up the
 * stored row by Guid to choose between insert and update. Inserts stamp both dates with the
 * current UTC time, while updates keep the stored CreatedDate.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

/// <summary>
/// Local store for user-logged records. Every write resets SyncState to NotSynchronized, which is the state
/// GetAllAsync treats as still local only.
/// </summary>
public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T> where T : BaseModel, IUserLoggable
{
    public async Task<List<T>> GetAllAsync(
        int projectId,
        uint loggedByMmsi)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // Returns rows that are still NotSynchronized for this project and logger, detached from
        // the context, which is disposed on return.
        var entities = await dbContext.Set<T>().AsNoTracking()
            .Where(e => e.SyncState == SyncState.NotSynchronized &&
                        e.ProjectId == projectId &&
                        e.LoggedByMmsi == loggedByMmsi &&
                        e.SyncState != SyncState.MergeConflict)
            .ToListAsync();
        logger.LogInformation(
            $"[LOCAL] Fetched {entities.Count} LocalOnly entities of type {typeof(T).Name}.");
        return entities;
    }

    public async Task<T> AddOrUpdateAsync(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // Mutates the caller's object, so every write makes the record eligible for GetAllAsync
        // again.
        value.SyncState = SyncState.NotSynchronized;
        // The lookup is untracked so that Add or Update can attach the caller's instance without a
        // key clash with a loaded row. The row is read only for its CreatedDate.
        var entity = await dbContext.Set<T>()
            .AsNoTracking()
            .FirstOrDefaultAsync(t => t.Guid == value.Guid);
        if (entity is null)
        {
            value.CreatedDate = DateTime.UtcNow;
            value.ModifiedDate = DateTime.UtcNow;
            entity = value;
            dbContext.Set<T>().Add(entity);
        }
        else
        {
            // For a row created at 09:00 and saved at 10:30, CreatedDate stays 09:00 and
            // ModifiedDate becomes 10:30.
            value.CreatedDate = entity.CreatedDate;
            entity = value;
            entity.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Update(entity);
        }

        await dbContext.SaveChangesAsync();
        // This is the instance that was passed in, now carrying the dates and state.
        return entity;
    }

    /// <summary>
    /// Applies the same insert-or-update rule as AddOrUpdateAsync but returns nothing.
    /// </summary>
    public override async Task SaveAsync(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        value.SyncState = SyncState.NotSynchronized;
        var entity = await dbContext.Set<T>()
            .AsNoTracking()
            .FirstOrDefaultAsync(t => t.Guid == value.Guid);
        if (entity is null)
        {
            value.CreatedDate = DateTime.UtcNow;
            value.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Add(value);
        }
        else
        {
            value.CreatedDate = entity.CreatedDate;
            entity = value;
            entity.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Update(entity);
        }

        await dbContext.SaveChangesAsync();
    }

    public async Task AddOrUpdateAsync(List<T> entities)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // Every item is queried separately, but all of them share one context, so the single
        // SaveChangesAsync writes the whole list.
        foreach (var entity in entities)
        {
            entity.SyncState = SyncState.NotSynchronized;
            var existingEntity = await dbContext.Set<T>()
                .AsNoTracking()
                .FirstOrDefaultAsync(t => t.Guid == entity.Guid);

            if (existingEntity is null)
            {
                entity.CreatedDate = DateTime.UtcNow;
                entity.ModifiedDate = DateTime.UtcNow;
                dbContext.Set<T>().Add(entity);
            }
            else
            {
                entity.CreatedDate = existingEntity.CreatedDate;
                entity.ModifiedDate = DateTime.UtcNow;
                dbContext.Set<T>().Update(entity);
            }
        }

        await dbContext.SaveChangesAsync();
    }
}
