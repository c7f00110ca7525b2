/*
 * Builds filtered list queries over one entity set for user-loggable records, always matching
 * client and project and optionally the logger and a date range. Each overload opens its own
 * context from the factory, composes the query and passes it with the getDeleted flag to
 * GetEntityListAsync, awaiting the result before the context is disposed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using WatchfulModels;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;


public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T> where T : BaseModel, IUserLoggable

{

    #region Constructors

    public LocalUserLoggableRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger logger, bool shareDatabase) :

         base(dbContextFactory, logger)

    {

    }

    #endregion



    #region Public Methods

    /// <summary>
    /// Both UTC bounds are inclusive, so startDate equal to endDate is allowed and returns only
    /// entries stamped at exactly that instant; a Local or Unspecified kind on either bound throws.
    /// </summary>
    public async Task<List<T>?> GetListAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false)

    {

        //Check date range
        if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)

            throw new ArgumentException("Date provided not in UTC");

        if (endDate < startDate)

            throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
        // The list must be awaited inside this block, because the query can only run while this
        // context is alive.
        using (var dbContext = await dbContextFactory.CreateDbContextAsync())
        {
            // Chained Where calls combine as AND, so an entry must match the date range, client,
            // project and logger all at once.
            IQueryable<T>? entityQuery = dbContext.Set<T>()

            .Where(e => e.DateTime >= startDate && e.DateTime <= endDate)

            .Where(e => e.ClientId == clientId && e.ProjectId == projectId)

           .Where(e => e.LoggedByMmsi == loggedByMmsi);
            return await GetEntityListAsync(entityQuery, getDeleted);
        }



    }



    /// <summary>
    /// Applies no date or logger filter.
    /// </summary>
    public async Task<List<T>?> GetListAsync(int clientId, int projectId, bool getDeleted = false)

    {
        using (var dbContext = await dbContextFactory.CreateDbContextAsync())
        {
            // Keeps only entries whose client and project both match, so an entry of another
            // client with the same project number is left out.
            IQueryable<T>? entityQuery = dbContext.Set<T>()

            .Where(e => e.ClientId == clientId)

            .Where(e => e.ProjectId == projectId);
            return await GetEntityListAsync(entityQuery, getDeleted);
        }
    }



    /// <summary>
    /// Same as the date-range overload without its date checks or bounds.
    /// </summary>
    public async Task<List<T>?> GetListAsync(int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false)

    {
        using (var dbContext = await dbContextFactory.CreateDbContextAsync())
        {
            IQueryable<T>? entityQuery = dbContext.Set<T>()

            .Where(e => e.ClientId == clientId)

            .Where(e => e.ProjectId == projectId)

            .Where(e => e.LoggedByMmsi == loggedByMmsi);
            return await GetEntityListAsync(entityQuery, getDeleted);
        }
    }
    #endregion
}
