/*
 * Stores, looks up and deletes stream connection records of one entity type in the local SQLite
 * database, matching records by their Guid. Each method opens its own short-lived context from the
 * factory and disposes it before returning, so no entity stays tracked between calls. Save and
 * Remove first call Find or FindAsync, which reads the stored row untracked in a separate context.
 * They then attach the chosen object to their own context. Subclasses choose the connection type
 * and may override the virtual write methods.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using WatchfulModels;
using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract class LocalStreamConnectionRepository<T> where T : class, IStreamConnection, new()
{
    protected readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;
    protected readonly ILogger logger;

    public LocalStreamConnectionRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory,
                                                  ILogger logger)
    {
        this.dbContextFactory = dbContextFactory;
        this.logger = logger;
    }

    /// <summary>
    /// Upserts by Guid. A new record gets CreatedDate and ModifiedDate both set to now. An existing
    /// record keeps its stored CreatedDate, while every other column is overwritten from the passed
    /// object, because Update attaches that object and marks all of its properties modified.
    /// </summary>
    public virtual void Save(T connection)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            var storedConnection = Find(connection);
            if (storedConnection == null)
            {
                connection.CreatedDate = DateTime.UtcNow;
                connection.ModifiedDate = DateTime.UtcNow;
                
                dbContext.Set<T>().Add(connection);
            }
            else
            {
                connection.CreatedDate = storedConnection.CreatedDate;
                
                storedConnection = connection;
                storedConnection.ModifiedDate = DateTime.UtcNow;
                
                dbContext.Set<T>().Update(storedConnection);
            }
            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Performs the same upsert as Save, with the lookup and the commit awaited.
    /// </summary>
    public virtual async Task SaveAsync(T connection)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var storedConnection = await FindAsync(connection);
        if (storedConnection == null)
        {
            connection.CreatedDate = DateTime.UtcNow;
            connection.ModifiedDate = DateTime.UtcNow;
            
            dbContext.Set<T>().Add(connection);
        }
        else
        {
            connection.CreatedDate = storedConnection.CreatedDate;
            
            storedConnection = connection;
            storedConnection.ModifiedDate = DateTime.UtcNow;
            
            dbContext.Set<T>().Update(storedConnection);
        }
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Deletes the row whose Guid matches. The untracked copy returned by Find is attached in the
    /// deleted state, and nothing is written when no row matches.
    /// </summary>
    public virtual void Remove(T value)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            var connection = Find(value);
            if (connection != null)
            {
                dbContext.Set<T>().Remove(connection);
                dbContext.SaveChanges();
            }
        }
    }

    public virtual async Task RemoveAsync(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var connection = await FindAsync(value);
        if (connection != null)
        {
            dbContext.Set<T>().Remove(connection);
            await dbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Returns null when no row has the Guid. The result is untracked, so changes to it are not
    /// saved unless it is passed back through Save.
    /// </summary>
    public T? Find(T connection)
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            return dbContext.Set<T>()
                            .AsNoTracking()
                            .Where(t => t.Guid == connection.Guid)
                            .FirstOrDefault();       
        }
    }

    public async Task<T?> FindAsync(T connection)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        return await dbContext.Set<T>()
                              .AsNoTracking()
                              .Where(t => t.Guid == connection.Guid)
                              .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Loads every row of the type into memory, untracked, so a large table is read in full.
    /// </summary>
    public List<T> FetchAll()
    {
        using (var dbContext = dbContextFactory.CreateDbContext())
        {
            return dbContext.Set<T>()
                            .AsNoTracking()
                            .ToList();
        }
    }

    public async Task<List<T>> FetchAllAsync()
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        return await dbContext.Set<T>()
                              .AsNoTracking()
                              .ToListAsync();
    }
}
