/*
 * Reads and writes one model type that records a project, client and logging MMSI through a
 * context made per call by the factory. The GetLatestEntityListAsync overloads return rows changed
 * after a given time, narrowed by project and optionally by client and MMSI, and log how many were
 * found. TryMergeLocalEntitiesAsync takes entities sent up for synchronization and stores them in
 * one transaction. New rows are added and rows already stored are overwritten, keeping their
 * stored creation time.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace WatchfulCloudPostgresDatabase.Repositories;

/// <summary>
/// Only model types that derive from BaseModel and implement IUserLoggable can be used, so the
/// queries can filter on ProjectId, ClientId and LoggedByMmsi.
/// </summary>
public abstract class UserLoggableRepository<T>
    : SynchronizableEntitiesRepository<T>
    where T : BaseModel, IUserLoggable
{
    public UserLoggableRepository(
        IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
        ILogger logger)
        : base(dbContextFactory, logger)
    {
    }

    public async Task<List<T>> GetLatestEntityListAsync(DateTime afterThisModifiedDateTime, int projectId)
    {
        // Each call opens and disposes its own context, so the returned entities are no longer
        // tracked once the method ends.
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // The time filter is strict: with a cutoff of 10:00:00, a row modified exactly at 10:00:00
        // is left out and one at 10:00:01 is returned.
        var entityList = dbContext.Set<T>()
            .Where(e => e.ModifiedDate > afterThisModifiedDateTime)
            .Where(e => e.ProjectId == projectId)
            .ToList();

        logger.LogInformation($"[SERVER] Fetched {entityList.Count} entities of type {typeof(T).Name}.");

        return entityList;
    }

    /// <summary>
    /// Same as the project-only query, with LoggedByMmsi also required to match.
    /// </summary>
    public async Task<List<T>> GetLatestEntityListAsync(
        DateTime afterThisModifiedDateTime,
        int projectId,
        uint loggedByMmsi)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var entityList = dbContext.Set<T>()
            .Where(e => e.ModifiedDate > afterThisModifiedDateTime)
            .Where(e => e.ProjectId == projectId)
            .Where(e => e.LoggedByMmsi == loggedByMmsi)
            .ToList();

        logger.LogInformation($"[SERVER] Fetched {entityList.Count} entities of type {typeof(T).Name}.");

        return entityList;
    }

    /// <summary>
    /// The client comes before the project here, so calls with two ints match this overload rather
    /// than the project-only one.
    /// </summary>
    public async Task<List<T>> GetLatestEntityListAsync(
        DateTime afterThisModifiedDateTime,
        int clientId,
        int projectId)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var entityList = dbContext.Set<T>()
            .Where(e => e.ModifiedDate > afterThisModifiedDateTime)
            .Where(e => e.ClientId == clientId)
            .Where(e => e.ProjectId == projectId)
            .ToList();

        logger.LogInformation($"[SERVER] Fetched {entityList.Count} entities of type {typeof(T).Name}.");

        return entityList;
    }

    public async Task<List<T>> GetLatestEntityListAsync(
        DateTime afterThisModifiedDateTime,
        int clientId,
        int projectId,
        uint loggedByMmsi)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var entityList = dbContext.Set<T>()
            .Where(e => e.ModifiedDate > afterThisModifiedDateTime)
            .Where(e => e.ClientId == clientId)
            .Where(e => e.ProjectId == projectId)
            .Where(e => e.LoggedByMmsi == loggedByMmsi)
            .ToList();

        logger.LogInformation($"[SERVER] Fetched {entityList.Count} entities of type {typeof(T).Name}.");

        return entityList;
    }

    public override async Task<List<T>> TryMergeLocalEntitiesAsync(List<T> entities)
    {
        // An empty list is handed straight back, with no context, transaction or log entry.
        if (entities.Count == 0)
            return entities;

        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // One transaction covers every add and update, so a failure part-way through the list
        // stores none of it.
        using var transaction = await dbContext.Database.BeginTransactionAsync();

        var sw = new Stopwatch();
        sw.Start();

        logger.LogInformation(
            $"[SERVER] Trying to synchronize '{entities.Count}' entities " +
            $"of type '{typeof(T).Name}'.");

        try
        {
            var duplicateCloudGpsLogCount = 0;

            var allServerGpsLogs = GetServerEntities(dbContext, entities);

            foreach (var modelUpdate in entities)
            {
                // A null result is taken to mean the entity is not stored yet.
                var entityExistOnServer = FindInServerEntities(allServerGpsLogs, modelUpdate);
                if (entityExistOnServer == null)
                {
                    // New rows get server-side UTC times for both stamps, replacing whatever times
                    // the sender put on them.
                    modelUpdate.CreatedDate = DateTime.UtcNow;
                    modelUpdate.ModifiedDate = DateTime.UtcNow;
                    dbContext.Set<T>().Add(modelUpdate);
                }
                else
                {
                    duplicateCloudGpsLogCount++;
                    // The incoming object replaces the stored row, but its creation time is copied
                    // from the stored copy so that time is kept.
                    modelUpdate.CreatedDate = entityExistOnServer.CreatedDate;
                    entityExistOnServer = modelUpdate;
                    // The local now refers to modelUpdate, so this stamps the incoming object,
                    // which is the one passed to Update.
                    entityExistOnServer.ModifiedDate = DateTime.UtcNow;
                    dbContext.Set<T>().Update(modelUpdate);
                }

                // This runs after Add or Update but before SaveChangesAsync, so the tracked change
                // is saved with the rest of the row.
                modelUpdate.SyncState = SyncState.FromServer;
            }

            await dbContext.SaveChangesAsync();
            await transaction.CommitAsync();

            sw.Stop();

            // With 5 entities of which 2 were found on the server, 3 are added, 2 are updated, and
            // the log reports '2' out of '5'.
            logger.LogInformation($"[SERVER] Synchronization successful |" +
                $" Time: {sw.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Out of total '{entities.Count}' of type '{typeof(T).Name}'," +
                $" '{duplicateCloudGpsLogCount}' entities were already stored on the server.");
        }
        catch (Exception ex)
        {
            sw.Stop();

            logger.LogError(ex, $"[SERVER] Synchronization failed |" +
                $" Time: {sw.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Exception: {ex.Message}");

            // The exception is logged and rethrown after the rollback, so the caller never gets
            // the list back as synchronized when nothing was stored.
            await transaction.RollbackAsync();
            throw;
        }

        // The same list is returned, with its dates and SyncState changed in place.
        return entities;
    }
}
