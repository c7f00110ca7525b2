/*
 * Builds day- and range-filtered queries over the stored entities and passes each one to
 * GetEntityListAsync along with getDeleted. Every method first requires UTC input, then opens its
 * own short-lived context from the factory.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T> where T : BaseModel, IUserLoggable
{
    public async Task<List<T>> GetEntityListByDateAsync(DateTime date, int clientId, int projectId, bool getDeleted = false)
    {
        // Any Kind other than Utc is rejected, including Unspecified; values are never converted.
        if (date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        // The context is disposed when the method exits, so the query must be awaited here, not
        // returned unexecuted.
        using var context = await dbContextFactory.CreateDbContextAsync();
        
        // The window runs a full 24 hours from the given instant, not from midnight, and both ends
        // are inclusive. An entity stamped exactly at date plus one day matches this day and the
        // next.
        var queryable = context.Set<T>().Where(e => e.DateTime >= date && e.DateTime <= date.AddDays(1))
            .Where(e => e.ClientId == clientId).Where(e => e.ProjectId == projectId);

        return await GetEntityListAsync(queryable, getDeleted);
    }

    public virtual async Task<List<T>> GetEntityListByUserIdAndDayAsync(DateTime date, int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false)
    {
        if (date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }
        using var context = await dbContextFactory.CreateDbContextAsync();
        
        var queryable = context.Set<T>().Where(e => e.DateTime >= date && e.DateTime <= date.AddDays(1))
            .Where(e => e.ClientId == clientId).Where(e => e.ProjectId == projectId)
            .Where(e => e.LoggedByMmsi == loggedByMmsi);

        return await GetEntityListAsync(queryable, getDeleted);
    }

    public virtual async Task<List<T>> GetEntityListByDateRange(DateTime startDate, DateTime endDate, bool getDeleted = false)
    {
        if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        // Equal dates are allowed and select only entities at that exact instant.
        if (endDate < startDate)
        {
            throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
        }

        using var context = await dbContextFactory.CreateDbContextAsync();

        var queryable = context.Set<T>()
            .Where(e => e.DateTime >= startDate && e.DateTime <= endDate);

        return await GetEntityListAsync(queryable, getDeleted);
    }
}
