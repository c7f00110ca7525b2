/*
 * Runs date-range queries over one entity type whose items carry a timestamp, a logger id, a
 * client and a project. Each method checks its bounds, opens a fresh context from the factory,
 * stacks Where filters on the entity set, and hands the query and the getDeleted flag unchanged to
 * GetEntityListAsync. The methods share no state and can be called in any order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
        where T : WatchfulModels.BaseModel, IUserLoggable
    {
        /// <summary>
        /// Returns entities logged by the given loggedByMmsi whose DateTime falls between startDate
        /// and endDate, counting both ends.
        /// </summary>
        public async Task<List<T>> GetByDateRangeAsync(DateTime startDate, DateTime endDate, uint loggedByMmsi, bool getDeleted = false)
        {
            // Both bounds must have Kind Utc, so a Local or Unspecified value throws even when the
            // clock time is right. Callers must convert or re-tag values before calling.
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }

            // Only a reversed range throws. Equal bounds pass, so startDate == endDate matches
            // only entities stamped at exactly that instant.
            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using LocalSqliteDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
            // The result is awaited inside the method so the query runs while the context is open.
            // The using declaration disposes the context once the list has come back.
            return await GetEntityListAsync(dbContext.Set<T>()
                                                     .Where(e => e.DateTime >= startDate && e.DateTime <= endDate)
                                                     .Where(e => e.LoggedByMmsi == loggedByMmsi),
                                            getDeleted);
        }

        /// <summary>
        /// Same range check as the other methods, but filters on projectId instead of the logger.
        /// </summary>
        public async Task<List<T>> GetByDateRangeAndProjectAsync(DateTime startDate, DateTime endDate, int projectId, bool getDeleted = false)
        {
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }

            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using LocalSqliteDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
            return await GetEntityListAsync(dbContext.Set<T>()
                                                     .Where(e => e.DateTime >= startDate && e.DateTime <= endDate)
                                                     .Where(e => e.ProjectId == projectId),
                                            getDeleted);
        }

        /// <summary>
        /// An entity must match both clientId and projectId. A project id on its own is not enough.
        /// </summary>
        public async Task<List<T>> GetByDateRangeAndClientProjectAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, bool getDeleted = false)
        {
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }

            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using LocalSqliteDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
            return await GetEntityListAsync(dbContext.Set<T>()
                                                     .Where(e => e.DateTime >= startDate && e.DateTime <= endDate)
                                                     .Where(e => e.ClientId == clientId)
                                                     .Where(e => e.ProjectId == projectId),
                                            getDeleted);
        }

        /// <summary>
        /// The narrowest query: range, client, project and logger must all match.
        /// </summary>
        public async Task<List<T>> GetByDateRangeClientProjectUserAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false)
        {
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }

            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using LocalSqliteDbContext dbContext = await dbContextFactory.CreateDbContextAsync();
            // Each chained Where adds an AND condition, so any one mismatch excludes the entity.
            return await GetEntityListAsync(dbContext.Set<T>()
                                                     .Where(e => e.DateTime >= startDate && e.DateTime <= endDate)
                                                     .Where(e => e.ClientId == clientId)
                                                     .Where(e => e.ProjectId == projectId)
                                                     .Where(e => e.LoggedByMmsi == loggedByMmsi),
                                            getDeleted);
        }
    }
}
