/*
 * Merges incoming vessel records into stored ones, matching them by MMSI.
 * TryMergeLocalEntitiesAsync loads every stored vessel whose MMSI appears in the batch through
 * GetServerEntities, then pairs each incoming vessel with its stored copy through
 * FindInServerEntities. Unmatched vessels are queued as new rows. Matched ones fill gaps in the
 * stored copy and overwrite its live position and status fields. The whole list is written in one
 * bulk insert-or-update inside a transaction. On failure the transaction is rolled back, each
 * record's SyncState is restored, and the exception is not rethrown.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using EFCore.BulkExtensions;
using System.Diagnostics;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;

namespace WatchfulCloudPostgresDatabase.Repositories;

#pragma warning disable IDE0060
public class VesselsRepository : SynchronizableEntitiesRepository<Vessel>
{
    public VesselsRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
        ILogger<VesselsRepository> logger) : base(dbContextFactory, logger)
    {
    }

    protected override List<Vessel> GetServerEntities(CloudPostgresDbContext dbContext, List<Vessel> entities)
    {
        // The MMSI list lets a single query fetch every stored match for the batch, instead of one
        // query per vessel.
        var mmsis = entities.Select(v => v.MMSI).ToList();
        // The results are untracked, so edits to them reach the database only through the bulk
        // write, not through SaveChanges.
        return dbContext.Vessels.AsNoTracking().Where(lv => mmsis.Contains(lv.MMSI)).ToList();
    }

    protected override Vessel? FindInServerEntities(List<Vessel> serverEntities, Vessel localEntity)
    {
        // A null result means the vessel is new; if several stored rows share the MMSI, only the
        // first is used.
        return serverEntities.FirstOrDefault(e => e.MMSI == localEntity.MMSI);
    }

    public override async Task<List<Vessel>> TryMergeLocalEntitiesAsync(List<Vessel> entities)
    {
        if (entities.Count == 0)
        {
            return entities;
        }

        using CloudPostgresDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
        // The transaction lets the rollback in the catch undo a partially applied bulk write.
        using var transaction = await dbContext.Database.BeginTransactionAsync();
        var stopWatch = new Stopwatch();
        stopWatch.Start();

        logger.LogInformation($"[SERVER] Trying to synchronize '{entities.Count}' entities " +
            $"of type '{typeof(Vessel).Name}'.");
        // States are snapshotted by index, so restoring them in the catch assumes the list keeps
        // its order and count.
        var originalSyncStates = entities.Select(e => e.SyncState).ToList();

        try
        {
            int foundEntities = 0;
            var allServerEntities = GetServerEntities(dbContext, entities);
            List<Vessel> toInsert = new List<Vessel>();

            foreach (var entity in entities)
            {
                var foundEntity = FindInServerEntities(allServerEntities, entity);
                if (foundEntity is null)
                {
                    // New vessels get server-side UTC timestamps, replacing whatever the client
                    // sent.
                    entity.CreatedDate = DateTime.UtcNow;
                    entity.ModifiedDate = DateTime.UtcNow;
                    toInsert.Add(entity);
                    entity.SyncState = SyncState.FromServer;
                    continue;
                }

                foundEntities++;

                //VesselInfo does not have any concurrent updates
                //the oldest version is always updated with the newest information
                //if the new data has null or empty values, it keeps the old ones

                if (string.IsNullOrEmpty(foundEntity.Name) || foundEntity.Name == foundEntity.MMSI.ToString())
                {
                    // The stored name is only replaced when it is empty or equals the MMSI text.
                    // Example: stored "123456789" with MMSI 123456789 becomes "Aurora" if that
                    // arrives, but an incoming "123456789" is ignored.
                    if (!string.IsNullOrEmpty(entity.Name))
                    {
                        if (entity.Name != foundEntity.MMSI.ToString())
                        {
                            foundEntity.Name = entity.Name;
                        }
                    }
                }
                if (string.IsNullOrEmpty(foundEntity.CallSign) && !string.IsNullOrEmpty(entity.CallSign))
                {
                    foundEntity.CallSign = entity.CallSign;
                }

                // The four dimensions are copied together only once; after AreDimensionsUpdated is
                // true, later batches cannot change them.
                if (!foundEntity.AreDimensionsUpdated && entity.AreDimensionsUpdated)
                {
                    foundEntity.DimensionToBow = entity.DimensionToBow;
                    foundEntity.DimensionToPort = entity.DimensionToPort;
                    foundEntity.DimensionToStarboard = entity.DimensionToStarboard;
                    foundEntity.DimensionToStern = entity.DimensionToStern;
                    foundEntity.AreDimensionsUpdated = true;
                }

                // This flag can only move from false to true through a merge.
                if (!foundEntity.IsOwnVessel && entity.IsOwnVessel)
                {
                    foundEntity.IsOwnVessel = entity.IsOwnVessel;
                }

                // Zero counts as unknown here and for Type and IMONumber below, so a nonzero
                // stored value is never overwritten.
                if (foundEntity.ShipType == 0 && entity.ShipType != 0)
                {
                    foundEntity.ShipType = entity.ShipType;
                }
                if (foundEntity.Type == 0 && entity.Type != 0)
                {
                    foundEntity.Type = entity.Type;
                }
                if (foundEntity.IMONumber == 0 && entity.IMONumber != 0)
                {
                    foundEntity.IMONumber = entity.IMONumber;
                }

                // These live fields are overwritten unconditionally, so within a batch the last
                // record for an MMSI wins.
                foundEntity.IsARPA = entity.IsARPA;
                foundEntity.ModifiedDate = DateTime.UtcNow;
                foundEntity.Latitude = entity.Latitude;
                foundEntity.Longitude = entity.Longitude;
                foundEntity.SpeedOverGround = entity.SpeedOverGround;
                foundEntity.CourseOverGround = entity.CourseOverGround;
                foundEntity.TrueHeading = entity.TrueHeading;
                foundEntity.DateTime = entity.DateTime;
                foundEntity.Command = entity.Command;
                foundEntity.MessageType = entity.MessageType;
                foundEntity.AlarmState = entity.AlarmState;
                // The stored object keeps its key, so the bulk call updates the existing row
                // rather than inserting a new one.
                toInsert.Add(foundEntity);
                entity.SyncState = SyncState.FromServer;
            } 

            // Inserts and updates are sent together in one bulk call.
            await dbContext.BulkInsertOrUpdateAsync(toInsert);
            await transaction.CommitAsync();
            stopWatch.Stop();
            logger.LogInformation($"[SERVER] Synchronization successful |" +
                $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Out of total '{entities.Count}' of type '{typeof(Vessel).Name}', " +
                $"'{foundEntities}' entities were already stored on the server.");
        }
        catch (Exception exc)
        {
            stopWatch.Stop();
            logger.LogError(exc, $"[SERVER] Synchronization failed |" +
                $" Time: {stopWatch.Elapsed.ToHoursMinutesSecondsString()} |" +
                $" Exception: {exc.Message}");
            // The rollback is followed by restoring SyncState, so records are not reported as
            // FromServer when nothing was saved.
            await transaction.RollbackAsync();
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].SyncState = originalSyncStates[i];
            }
        }
        // The same list is returned whether or not the merge succeeded; callers must read
        // SyncState to tell.
        return entities;
    }
}
