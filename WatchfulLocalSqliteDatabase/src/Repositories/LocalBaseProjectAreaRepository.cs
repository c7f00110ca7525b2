/*
 * Stores and reads project-area records of one type T in a local SQLite database through Entity
 * Framework Core. Every method creates its own short-lived context from the factory and disposes
 * it on return, so no entity stays tracked between calls. The three save methods upsert by Guid:
 * they look up the stored row, insert it with fresh timestamps if none exists, and otherwise
 * overwrite it while keeping its original CreatedDate. The only state shared across calls is the
 * context factory.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract class LocalBaseProjectAreaRepository<T> where T : BaseProjectArea
{
    protected readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

    protected LocalBaseProjectAreaRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    /// <summary>
    /// Each item is saved in its own context and SaveChanges call, so if an item fails, the items
    /// before it stay committed.
    /// </summary>
    public virtual async Task Save(List<T> values)
    {
        foreach (var value in values)
        {
            await Save(value);
        }
    }

    public virtual async Task Save(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // The row is loaded untracked, so only value is in the change tracker when Add or Update
        // attaches it.
        var savedT = await dbContext.Set<T>().AsNoTracking().FirstOrDefaultAsync(t => t.Guid == value.Guid);

        if (savedT is null)
        {
            value.CreatedDate = DateTime.UtcNow;
            value.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Add(value);
        }
        else
        {
            // The caller's CreatedDate is replaced with the stored one, so an update can never
            // change the original creation time.
            value.CreatedDate = savedT.CreatedDate;

            value.ModifiedDate = DateTime.UtcNow;

            // Update marks every property of value as modified, so the whole row is written back,
            // not just the changed fields.
            dbContext.Set<T>().Update(value);
        }

        await dbContext.SaveChangesAsync();
    }

    public virtual async Task<int> SaveAndReturnId(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        var savedT = await dbContext.Set<T>().AsNoTracking().FirstOrDefaultAsync(t => t.Guid == value.Guid);

        if (savedT is null)
        {
            value.CreatedDate = DateTime.UtcNow;
            value.ModifiedDate = DateTime.UtcNow;
            savedT = value;
            dbContext.Set<T>().Add(savedT);
        }
        else
        {
            value.CreatedDate = savedT.CreatedDate;

            savedT = value;

            savedT.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Update(savedT);
        }

        // Id is read only after SaveChangesAsync, so any key the database generates on insert is
        // already set on value.
        await dbContext.SaveChangesAsync();

        return savedT.Id;
    }

    public virtual async Task<T> SaveAndReturnEntity(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        var savedT = await dbContext.Set<T>().AsNoTracking().FirstOrDefaultAsync(t => t.Guid == value.Guid);

        if (savedT is null)
        {
            value.CreatedDate = DateTime.UtcNow;
            value.ModifiedDate = DateTime.UtcNow;
            savedT = value;
            dbContext.Set<T>().Add(savedT);
        }
        else
        {
            value.CreatedDate = savedT.CreatedDate;

            savedT = value;

            savedT.ModifiedDate = DateTime.UtcNow;
            dbContext.Set<T>().Update(savedT);
        }

        await dbContext.SaveChangesAsync();

        return savedT;
    }

    public virtual async Task Remove(List<T> values)
    {
        foreach (var value in values)
        {
            await Remove(value);
        }
    }

    public virtual async Task Remove(T value)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // value is attached in the Deleted state and removed by its key, without first being
        // loaded from the database.
        dbContext.Set<T>().Remove(value);

        await dbContext.SaveChangesAsync();
    }

    public virtual async Task ClearProjectLinkedEntities(int projectId)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // The matching rows are loaded before they are deleted. If there are none,
        // SaveChangesAsync has nothing to write.
        dbContext.Set<T>().RemoveRange(dbContext.Set<T>().Where(t => t.ProjectId == projectId).ToList());

        await dbContext.SaveChangesAsync();
    }

    public async Task<List<T>> GetProjectLinkedAreas(int projectId)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        return await dbContext.Set<T>()
                .AsNoTracking()
                .Where(g => g.ProjectId == projectId)
                .ToListAsync();
    }

    public virtual async Task<T> GetEntity(Guid guid)
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // FirstAsync throws InvalidOperationException when no row has this Guid.
        return await dbContext.Set<T>().AsNoTracking().Where(t => t.Guid == guid).FirstAsync();
    }

    public virtual async Task<List<T>> GetEntityList()
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // Most recently modified rows come first.
        return await dbContext.Set<T>()
       .AsNoTracking()
       .OrderByDescending(f => f.ModifiedDate)
       .ToListAsync();
    }

    public virtual async Task<int> Count()
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        return await dbContext.Set<T>().AsNoTracking().CountAsync();
    }
}
