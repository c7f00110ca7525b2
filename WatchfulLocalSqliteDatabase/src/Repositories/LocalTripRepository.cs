/*
 * Keeps trip records in the local SQLite database with open-and-close behaviour keyed on Guid. The
 * first save of a Guid inserts the trip and stamps its start. A later save of the same Guid stamps
 * an end date on the stored row instead of copying the caller's fields. Each single-trip write
 * first marks the passed object as not synchronized, and list saves are refused. The latest-trip
 * lookups return the newest trip without an end date, that is, one still open, for a given client,
 * project and MMSI.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalTripRepository : LocalUserLoggableRepository<Trip>
{
    public LocalTripRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory,
                               ILogger<LocalTripRepository> logger) : base(dbContextFactory, logger)
    {
    }

    /// <summary>
    /// On the insert path, StartDate, DateTime, CreatedDate and ModifiedDate all get the same
    /// utcNow, so a first save at 10:00 UTC writes 10:00 to all four. On the update path, the
    /// stored row is read untracked, given a new EndDate and ModifiedDate, and attached with
    /// Update, so its other columns are rewritten with the values already stored. Properties of
    /// value, including the SyncState set here, are not copied across on that path.
    /// </summary>
    public override void Save(Trip value)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            // most trip saving and updating happens on the server!
            value.SyncState = WatchfulModels.Enums.SyncState.NotSynchronized;

            // there's only one trip per guid
            var trip                = dbContext.Trips
                                               .AsNoTracking()
                                               .Where(t => t.Guid == value.Guid)
                                               .FirstOrDefault();
            var utcNow              = DateTime.UtcNow;
            
            if (trip == null)
            {
                value.StartDate     = utcNow;
                value.DateTime      = utcNow;
                value.CreatedDate   = utcNow;
                value.ModifiedDate  = utcNow;

                dbContext.Trips.Add(value);
            }
            else
            {
                trip.EndDate        = utcNow;
                trip.ModifiedDate   = utcNow;

                dbContext.Trips.Update(trip);
            }
        
            dbContext.SaveChanges();
        }
    }

    public override async Task SaveAsync(Trip value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // most trip saving and updating happens on the server!
        value.SyncState = WatchfulModels.Enums.SyncState.NotSynchronized;

        // there's only one trip per guid
        var trip                = await dbContext.Trips
                                                 .AsNoTracking()
                                                 .Where(t => t.Guid == value.Guid)
                                                 .FirstOrDefaultAsync();
        var utcNow              = DateTime.UtcNow;

        if (trip == null)
        {
            value.StartDate     = utcNow;
            value.DateTime      = utcNow;
            value.CreatedDate   = utcNow;
            value.ModifiedDate  = utcNow;

            dbContext.Trips.Add(value);
        }
        else
        {
            trip.EndDate        = utcNow;
            trip.ModifiedDate   = utcNow;

            dbContext.Trips.Update(trip);
        }

        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Trips can only be saved one at a time. The async overload is marked async, so its exception
    /// is placed in the returned task and surfaces when that task is awaited rather than at the
    /// call.
    /// </summary>
    public override void Save(List<Trip> entities) => throw new NotSupportedException();
    public override async Task SaveAsync(List<Trip> entities) => throw new NotSupportedException();

    /// <summary>
    /// Runs the same insert-or-close logic as Save and returns the object that was written. On
    /// insert that is the caller's own instance. On update it is the stored row with its new
    /// EndDate and ModifiedDate, so callers should use the returned trip rather than the one they
    /// passed in.
    /// </summary>
    public override Trip SaveAndReturnEntity(Trip value)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            // most trip saving and updating happens on the server!
            value.SyncState = WatchfulModels.Enums.SyncState.NotSynchronized;

            // there's only one trip per guid
            var storedTrip          = dbContext.Trips
                                               .AsNoTracking()
                                               .Where(t => t.Guid == value.Guid)
                                               .FirstOrDefault();
            var utcNow              = DateTime.UtcNow;
            
            if (storedTrip == null)
            {
                value.StartDate     = utcNow;
                value.DateTime      = utcNow;
                value.CreatedDate   = utcNow;
                value.ModifiedDate  = utcNow;

                storedTrip          = value;
            
                dbContext.Trips.Add(value);
            }
            else
            {
                storedTrip.EndDate        = utcNow;
                storedTrip.ModifiedDate   = utcNow;

                dbContext.Trips.Update(storedTrip);
            }
        
            dbContext.SaveChanges();
            return storedTrip;
        }
    }

    public override async Task<Trip> SaveAndReturnEntityAsync(Trip value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // most trip saving and updating happens on the server!
        value.SyncState = WatchfulModels.Enums.SyncState.NotSynchronized;

        // there's only one trip per guid
        var storedTrip          = await dbContext.Trips
                                                 .AsNoTracking()
                                                 .Where(t => t.Guid == value.Guid)
                                                 .FirstOrDefaultAsync();
        var utcNow              = DateTime.UtcNow;

        if (storedTrip == null)
        {
            value.StartDate     = utcNow;
            value.DateTime      = utcNow;
            value.CreatedDate   = utcNow;
            value.ModifiedDate  = utcNow;

            storedTrip          = value;

            dbContext.Trips.Add(value);
        }
        else
        {
            storedTrip.EndDate        = utcNow;
            storedTrip.ModifiedDate   = utcNow;

            dbContext.Trips.Update(storedTrip);
        }

        await dbContext.SaveChangesAsync();
        return storedTrip;
    }

    /// <summary>
    /// Keeps only open trips, where EndDate is null, for the given client, project and MMSI, and
    /// takes the one with the latest CreatedDate. When none match, trip is null and the method
    /// returns false. The query is tracked, but the context is disposed before returning, so later
    /// changes to the trip are not saved through it.
    /// </summary>
    public bool TryFindLatestTrip(int clientId, int projectId, uint mmsi, out Trip? trip)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            trip = dbContext.Trips
                            .Where(x => x.ClientId == clientId)
                            .Where(x => x.ProjectId == projectId)
                            .Where(x => x.LoggedByMmsi == mmsi)
                            .Where(x => x.EndDate == null)
                            .OrderByDescending(x => x.CreatedDate)
                            .FirstOrDefault();
            return trip != null;
        }
    }

    /// <summary>
    /// Async form of TryFindLatestTrip that returns null instead of a flag when no open trip
    /// matches.
    /// </summary>
    public async Task<Trip?> FindLatestTripAsync(int clientId, int projectId, uint mmsi)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        return await dbContext.Trips
                              .Where(x => x.ClientId == clientId)
                              .Where(x => x.ProjectId == projectId)
                              .Where(x => x.LoggedByMmsi == mmsi)
                              .Where(x => x.EndDate == null)
                              .OrderByDescending(x => x.CreatedDate)
                              .FirstOrDefaultAsync();
    }
}
