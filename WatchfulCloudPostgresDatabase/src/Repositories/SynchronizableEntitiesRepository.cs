/*
 * Merges client-side entities into the server database by Guid within one transaction.
 * GetServerEntities fetches existing server rows for the incoming Guids, FindInServerEntities
 * pairs each local entity with its counterpart, and TryMergeLocalEntitiesAsync stamps dates, marks
 * each entity FromServer and bulk upserts the batch. If an exception is caught, the transaction is
 * rolled back and every entity's original SyncState restored; the input list is returned either
 * way, so callers read the outcome from SyncState.
 */
using EFCore.BulkExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.Interfaces;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    /// <summary>
    /// The constraint supplies the Guid, SyncState and date members the merge relies on.
    /// </summary>
    public abstract class SynchronizableEntitiesRepository<T> : BaseModelRepository<T> where T : BaseModel, ISynchronizable
    {
        public SynchronizableEntitiesRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory, ILogger logger) : base(dbContextFactory, logger)
        {

        }

        /// <summary>
        /// Gets the local entity counterpart from the server database.
        /// </summary>
        protected virtual List<T> GetServerEntities(CloudPostgresDbContext dbContext, List<T> entities)
        {
            // Guids are gathered into a list so Contains translates into one set-membership query
            // rather than a query per entity.
            var guids = entities.Select(e => e.Guid).ToList();

            // Rows are read untracked because only their CreatedDate is used.
            var serverEntities = dbContext
                .Set<T>()
                .AsNoTracking()
                .Where(lv => guids.Contains(lv.Guid))
                .ToList();

            return serverEntities;
        }

        protected virtual T FindInServerEntities(List<T> serverEntities, T localEntity)
        {
            // Returns null when no server row shares the Guid; a linear scan, so a batch of n
            // against m server rows costs n times m comparisons.
            return serverEntities.FirstOrDefault(e => e.Guid == localEntity.Guid);
        }

        /// <summary>
        /// Tries to merge a list of entities to the corresponding server database.
        /// If any entity fails to be added, none are.
        /// </summary>
        public virtual async Task<List<T>> TryMergeLocalEntitiesAsync(List<T> entities)
        {
            // An empty batch returns at once, without opening a context or transaction.
            if (entities.Count == 0)
            {
                return entities;
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            // The transaction spans both the lookup and the bulk write.
            using var transaction = await dbContext.Database.BeginTransactionAsync();

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            logger.LogInformation($"[SERVER] Trying to synchronize '{entities.Count}' entities " +
                $"of type '{typeof(T).Name}'.");

            // States are saved by index because the loop overwrites them before the write is known
            // to succeed.
            var originalSyncStates = entities.Select(e => e.SyncState).ToList();

            try
            {
                var duplicateEntities = 0;
                var serverEntities = GetServerEntities(dbContext, entities);
                var entitiesToAddOrUpdate = new List<T>();

                foreach (var localEntity in entities)
                {
                    var serverEntity = FindInServerEntities(serverEntities, localEntity);

                    if (serverEntity is null)
                    {
                        // An entity new to the server gets both dates set to the current UTC time.
                        localEntity.CreatedDate = DateTime.UtcNow;
                        localEntity.ModifiedDate = DateTime.UtcNow;
                        entitiesToAddOrUpdate.Add(localEntity);
                    }
                    else
                    {
                        duplicateEntities++;

                        // A known entity keeps the server's CreatedDate; serverEntity then refers
                        // to the local object, so the local values are what get written. For
                        // example, 10 entities with 3 Guids already stored leave duplicateEntities
                        // at 3, and all 10 go to the bulk call.
                        localEntity.CreatedDate = serverEntity.CreatedDate;
                        serverEntity = localEntity;
                        serverEntity.ModifiedDate = DateTime.UtcNow;
                        entitiesToAddOrUpdate.Add(serverEntity);
                    }

                    //Only sync status in front-end should be Synchronized
                    localEntity.SyncState = SyncState.FromServer;
                }

                // Runs on the same context that opened the transaction, inserting missing rows and
                // updating existing ones by key.
                await dbContext.BulkInsertOrUpdateAsync(entitiesToAddOrUpdate);

                // Commit happens only after the bulk write succeeds.
                await transaction.CommitAsync();

                stopWatch.Stop();
                logger.LogInformation($"[SERVER] Synchronization successful |" +
                    $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                    $" Out of total '{entities.Count}' of type '{typeof(T).Name}', '{duplicateEntities}' entities " +
                    $"were already stored on the server.");
            }
            catch (Exception ex)
            {
                stopWatch.Stop();
                logger.LogError(ex, $"[SERVER] Synchronization failed |" +
                    $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                    $" Exception: {ex.Message}");
                // The exception is logged and not rethrown, so callers see failure only through
                // the restored SyncState values.
                await transaction.RollbackAsync();

                // Restoring by index assumes the list order is unchanged since the snapshot.
                for (var i = 0; i < entities.Count; i++)
                {
                    entities[i].SyncState = originalSyncStates[i];
                }
            }

            return entities;
        }
    }
}
