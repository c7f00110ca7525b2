/*
 * Stores vessel status records in the local SQLite database; each method that touches the database
 * opens its own context from the factory and commits before disposing it. Saving a status whose
 * Guid is not yet stored inserts it with its dates stamped at the current UTC time. Saving one
 * whose Guid already exists closes the stored row by stamping its EndDate. The two lookup methods
 * find the open status for a trip, client, project and logging vessel as the newest row whose
 * EndDate is still null, so a status stays current until a later save of the same Guid ends it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    /// <summary>
    /// Builds on the base repository for user-logged records and replaces its single-item saves
    /// with this open-and-close behaviour, while list saves are refused.
    /// </summary>
    public class LocalVesselStatusRepository : LocalUserLoggableRepository<VesselStatus>
    {
        public LocalVesselStatusRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalVesselStatusRepository> logger) : base(dbContextFactory, logger)
        {
        }

        public override void Save(VesselStatus value)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            // Marked as not synchronized before the lookup; this value is written only when the
            // value is inserted, because on update the stored copy is saved instead.
            value.SyncState = SyncState.NotSynchronized;

            // Read without tracking so the later Update can attach this copy under its key without
            // clashing with an instance the context already tracks.
            var storedEntity = dbContext.VesselStatuses.AsNoTracking().FirstOrDefault(t => t.Guid == value.Guid);

            // One timestamp serves every date set below, so a new row's StartDate, DateTime,
            // CreatedDate and ModifiedDate are equal.
            var timestampUtc = DateTime.UtcNow;
            if (storedEntity == null)
            {
                value.StartDate = timestampUtc;
                value.DateTime = timestampUtc;
                value.CreatedDate = timestampUtc;
                value.ModifiedDate = timestampUtc;

                dbContext.VesselStatuses.Add(value);
            }
            else
            {
                // Closing an existing status: only EndDate and ModifiedDate change, the rest of
                // the row keeps its stored values, and fields of the incoming value are not copied
                // over.
                storedEntity.EndDate = timestampUtc;
                storedEntity.ModifiedDate = timestampUtc;

                dbContext.VesselStatuses.Update(storedEntity);
            }
            dbContext.SaveChanges();
        }

        public override async Task SaveAsync(VesselStatus value)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            value.SyncState = SyncState.NotSynchronized;

            var storedEntity = await dbContext.VesselStatuses.Where(t => t.Guid == value.Guid)
                .AsNoTracking()
                .FirstOrDefaultAsync();

            var timestampUtc = DateTime.UtcNow;
            if (storedEntity == null)
            {
                value.StartDate = timestampUtc;
                value.DateTime = timestampUtc;
                value.CreatedDate = timestampUtc;
                value.ModifiedDate = timestampUtc;
                dbContext.VesselStatuses.Add(value);
            }
            else
            {
                // Same close step as the synchronous Save: the stored copy is stamped and written
                // back.
                storedEntity.EndDate = timestampUtc;
                storedEntity.ModifiedDate = timestampUtc;
                dbContext.VesselStatuses.Update(storedEntity);
            }
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Batch saves are not offered for statuses; both list overloads throw
        /// NotSupportedException before any context is created.
        /// </summary>
        public override void Save(List<VesselStatus> entities)
        {
            throw new NotSupportedException();
        }

        public override async Task SaveAsync(List<VesselStatus> entities)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like Save, but returns the row that was written: the incoming value on insert, or the
        /// stored copy with its new EndDate on update. On insert this path sets DateTime,
        /// CreatedDate and ModifiedDate and leaves StartDate as given.
        /// </summary>
        public override VesselStatus SaveAndReturnEntity(VesselStatus value)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            value.SyncState = SyncState.NotSynchronized;

            var storedEntity = dbContext.VesselStatuses.AsNoTracking().FirstOrDefault(t => t.Guid == value.Guid);

            var timestampUtc = DateTime.UtcNow;
            if (storedEntity == null)
            {
                value.DateTime = timestampUtc;
                value.CreatedDate = timestampUtc;
                value.ModifiedDate = timestampUtc;
                dbContext.VesselStatuses.Add(value);
                storedEntity = value;
            }
            else
            {
                storedEntity.EndDate = timestampUtc;
                storedEntity.ModifiedDate = timestampUtc;
                dbContext.VesselStatuses.Update(storedEntity);
            }
            dbContext.SaveChanges();

            return storedEntity;
        }

        /// <summary>
        /// Asynchronous counterpart that returns the written row; on insert it also stamps
        /// StartDate along with the other dates.
        /// </summary>
        public override async Task<VesselStatus> SaveAndReturnEntityAsync(VesselStatus value)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            value.SyncState = SyncState.NotSynchronized;

            var storedEntity = await dbContext.VesselStatuses.Where(t => t.Guid == value.Guid)
                .AsNoTracking()
                .FirstOrDefaultAsync();

            var timestampUtc = DateTime.UtcNow;
            if (storedEntity == null)
            {
                value.StartDate = timestampUtc;
                value.DateTime = timestampUtc;
                value.CreatedDate = timestampUtc;
                value.ModifiedDate = timestampUtc;
                storedEntity = value;
                dbContext.VesselStatuses.Add(value);
            }
            else
            {
                storedEntity.EndDate = timestampUtc;
                storedEntity.ModifiedDate = timestampUtc;
                dbContext.VesselStatuses.Update(storedEntity);
            }
            await dbContext.SaveChangesAsync();

            return storedEntity;
        }

        /// <summary>
        /// Runs the same query as FindLatestVesselStatusAsync and reports through the return value
        /// whether an open status was found; vesselStatus is null when nothing matches.
        /// </summary>
        public bool TryFindLatestVesselStatus(int clientId, int projectId, uint mmsi, Guid tripGuid, out VesselStatus vesselStatus)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            // Remember the latest VesselStatus
            vesselStatus = dbContext.VesselStatuses
                .Where(x => x.TripGuid == tripGuid)
                .Where(x => x.ClientId == clientId)
                .Where(x => x.ProjectId == projectId)
                .Where(x => x.LoggedByMmsi == mmsi)
                .Where(x => x.EndDate == null)
                .OrderByDescending(x => x.CreatedDate)
                .FirstOrDefault();

            return vesselStatus != null;
        }

        /// <summary>
        /// A row counts as open while EndDate is null; among several open rows for the same trip,
        /// client, project and MMSI, the one with the latest CreatedDate is returned, or null when
        /// none match.
        /// </summary>
        public async Task<VesselStatus?> FindLatestVesselStatusAsync(int clientId, int projectId, uint mmsi, Guid tripGuid)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // Remember the latest VesselStatus
            return await dbContext.VesselStatuses
                .Where(x => x.TripGuid == tripGuid)
                .Where(x => x.ClientId == clientId)
                .Where(x => x.ProjectId == projectId)
                .Where(x => x.LoggedByMmsi == mmsi)
                .Where(x => x.EndDate == null)
                .OrderByDescending(x => x.CreatedDate)
                .FirstOrDefaultAsync();
        }
    }
}
