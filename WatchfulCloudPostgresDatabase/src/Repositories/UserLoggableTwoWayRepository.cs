using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using System.Diagnostics;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using Microsoft.EntityFrameworkCore.Storage;
using WatchfulModels.Interfaces;

namespace WatchfulCloudPostgresDatabase.Repositories;

#pragma warning disable IDE0060
/// <summary>
/// Merges client records that carry a server version number. A record whose server copy has a
/// higher version is not saved and is marked MergeConflict, so the client can tell it lost the merge.
/// </summary>
public abstract class UserLoggableTwoWayRepository<T> : UserLoggableRepository<T> where T : BaseModel, IUserLoggableTwoWayRelation
{
    public UserLoggableTwoWayRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory, ILogger logger) : base(dbContextFactory, logger)
    { }

    public override async Task<List<T>> TryMergeLocalEntitiesAsync(List<T> entities)
    {
        // An empty batch returns at once, without opening a context or transaction.
        if (entities.Count == 0)
        {
            return entities;
        }

        using CloudPostgresDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
        using var transaction = await dbContext.Database.BeginTransactionAsync();
        var stopWatch = new Stopwatch();
        stopWatch.Start();

        logger.LogInformation($"[SERVER] Trying to synchronize '{entities.Count}' entities " +
            $"of type '{typeof(T).Name}'.");
        try
        {
            int foundEntities = 0;
            int mergeConflicts = 0;
            int savedEntities = 0;
            // Server copies are loaded once for the whole batch and then matched in memory for
            // each record.
            var allServerEntities = GetServerEntities(dbContext, entities);
            foreach (var entity in entities)
            {
                // Records without a client or project id are not saved, and their SyncState is
                // left as sent.
                if (entity.ClientId == 0 || entity.ProjectId == 0)
                {
                    continue;
                }

                var foundEntity = FindInServerEntities(allServerEntities, entity);
                if (foundEntity is null)
                {
                    entity.SyncState = SyncState.FromServer;
                    dbContext.Set<T>().Add(entity);
                    savedEntities++;
                    continue;
                }

                foundEntities++;

                //Does not update the entity version because the merge was problematic
                if (foundEntity.ServerVersionNumber > entity.ServerVersionNumber)
                {
                    // The server copy is newer, so the client record is neither saved nor given a
                    // new version.
                    entity.SyncState = SyncState.MergeConflict;
                    mergeConflicts++;
                    continue;
                }

                entity.SyncState = SyncState.FromServer;

                //Both entities have the same version but the local one has a different value
                //so the modified server entity is updated, and the client entity updates its version
                entity.CreatedDate = foundEntity.CreatedDate;
                // Creation date and logger stay as first stored on the server, whatever the client
                // sends.
                entity.LoggedByMmsi = foundEntity.LoggedByMmsi;

                // Reached when the client version is equal or higher. For example, server 3 and
                // client 3 is stored as 4.
                entity.ServerVersionNumber = entity.ServerVersionNumber + 1;
                foundEntity = entity;
                foundEntity.ModifiedDate = DateTime.UtcNow;
                // Update attaches the client object itself, so every column takes the client value
                // except the two copied above.
                dbContext.Set<T>().Update(foundEntity);

                savedEntities++;
                entity.SyncState = SyncState.FromServer;
            }
            // One save covers the whole batch. On any exception the transaction is rolled back and
            // nothing from the batch is stored.
            await dbContext.SaveChangesAsync();
            await transaction.CommitAsync();
            stopWatch.Stop();
            logger.LogInformation($"[SERVER] Synchronization successful |" +
                $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Out of total '{savedEntities}' valid entities of type '{typeof(T).Name}', " +
                $"'{foundEntities}' entities were already stored on the server. There were" +
                $" {mergeConflicts} merge conflicts");
        }
        catch (Exception exc)
        {
            stopWatch.Stop();
            logger.LogError(exc, $"[SERVER] Synchronization failed |" +
                $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Exception: {exc.Message}");
            await transaction.RollbackAsync();
            throw;
        }
        // A failed save is rethrown after the rollback, so the caller does not mark the list as
        // synchronized.
        return entities;
    }
}
