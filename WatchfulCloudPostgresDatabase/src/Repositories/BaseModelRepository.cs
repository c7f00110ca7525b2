/*
 * Reads BaseModel entities of type T through Entity Framework Core, either by Guid or by a
 * ModifiedDate window, with synchronous and asynchronous versions of each query that behave the
 * same. Every method creates its own context from the injected factory and disposes it before
 * returning, so no context state is shared between calls. Queries use AsNoTracking, so returned
 * entities are detached and edits to them are not saved by these contexts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories;

public abstract class BaseModelRepository<T> where T : BaseModel
{
    protected readonly IDbContextFactory<CloudPostgresDbContext> dbContextFactory;
    protected readonly ILogger logger;

    protected BaseModelRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory, ILogger logger)
    {
        this.dbContextFactory = dbContextFactory;
        this.logger = logger;
    }

    /// <summary>
    /// First throws InvalidOperationException when no row has the given Guid, so a missing entity
    /// surfaces as an exception rather than as null.
    /// </summary>
    public virtual T GetEntity(Guid guid)
    {
        using var dbContext = this.dbContextFactory.CreateDbContext();
        return dbContext.Set<T>().AsNoTracking().Where(t => t.Guid == guid).First();
    }

    public virtual async Task<T> GetEntityAsync(Guid guid)
    {
        using var dbContext = await this.dbContextFactory.CreateDbContextAsync();
        return await dbContext.Set<T>().AsNoTracking().Where(t => t.Guid == guid).FirstAsync();
    }

    /// <summary>
    /// The window runs from date to exactly one day later, both ends included, and keeps date's
    /// time of day: noon gives noon to the next noon, and a row modified exactly at the upper bound
    /// also falls in the following day's window.
    /// </summary>
    public virtual List<T> GetEntityList(DateTime date)
    {
        // Local and Unspecified kinds are rejected so the comparison runs only against UTC values.
        if (date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        using var dbContext = this.dbContextFactory.CreateDbContext();
        return dbContext.Set<T>().AsNoTracking()
            .OrderByDescending(e => e.ModifiedDate)
            .Where(e => e.ModifiedDate >= date && e.ModifiedDate <= date.AddDays(1))
            .ToList();
    }

    public virtual async Task<List<T>> GetEntityListAsync(DateTime date)
    {
        if (date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }
        
        using var dbContext = await this.dbContextFactory.CreateDbContextAsync();
        return await dbContext.Set<T>().AsNoTracking()
            .OrderByDescending(e => e.ModifiedDate)
            .Where(e => e.ModifiedDate >= date && e.ModifiedDate <= date.AddDays(1)).ToListAsync();
    }

    public virtual List<T> GetEntityList(DateTime startDate, DateTime endDate)
    {
        if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        // Equal dates pass this check and match only rows modified at that exact instant; results
        // come newest first.
        if (endDate < startDate)
        {
            throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
        }

        using var dbContext = this.dbContextFactory.CreateDbContext();
        return dbContext.Set<T>().AsNoTracking()
            .OrderByDescending(e => e.ModifiedDate)
            .Where(e => e.ModifiedDate >= startDate && e.ModifiedDate <= endDate).ToList();
    }

    public virtual async Task<List<T>> GetEntityListAsync(DateTime startDate, DateTime endDate)
    {
        if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        if (endDate < startDate)
        {
            throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
        }
        
        using var dbContext = await this.dbContextFactory.CreateDbContextAsync();
        return await dbContext.Set<T>().AsNoTracking()
            .OrderByDescending(e => e.ModifiedDate)
            .Where(e => e.ModifiedDate >= startDate && e.ModifiedDate <= endDate).ToListAsync();
    }
}
