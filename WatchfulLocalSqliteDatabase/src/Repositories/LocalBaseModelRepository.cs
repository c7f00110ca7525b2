/*
 * Generic data access for models that derive from BaseModel. Every method creates its own context
 * from the factory and disposes it before returning, so no tracking state survives between calls
 * and returned entities are detached. Saves are upserts keyed on Id: a missing row is inserted
 * with fresh UTC timestamps, and an existing row is overwritten from the caller's object but keeps
 * its stored CreatedDate. Reads do not track, and lists come back with the most recently modified
 * first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories;

/// <summary>
/// The BaseModel constraint gives every method access to Id, CreatedDate and ModifiedDate.
/// </summary>
public abstract class LocalBaseModelRepository<T> where T : BaseModel
{
  protected readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;
  protected readonly ILogger logger;

  protected LocalBaseModelRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory,
    ILogger logger)
  {
    this.dbContextFactory = dbContextFactory;
    this.logger = logger;
  }

  public virtual void Save(T value)
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    // AsNoTracking keeps the fetched row out of the context, so the later Update of the caller's
    // instance, which has the same key, does not clash with an already tracked copy.
    var savedValue = dbContext.Set<T>().AsNoTracking().Where(t => t.Id == value.Id).FirstOrDefault();

    if (savedValue == null)
    {
      // The two UtcNow reads are separate calls, so the two stamps can differ by a few ticks.
      value.CreatedDate = DateTime.UtcNow;
      value.ModifiedDate = DateTime.UtcNow;

      dbContext.Set<T>().Add(value);
    }
    else
    {
      // The stored CreatedDate is copied onto the incoming object. Assigning value to savedValue
      // only rebinds the reference, so the caller's instance is the one stamped and updated.
      value.CreatedDate = savedValue.CreatedDate;
      savedValue = value;
      savedValue.ModifiedDate = DateTime.UtcNow;

      // Update marks every property as modified, so all columns are written from the caller's
      // object, not only the changed ones.
      dbContext.Set<T>().Update(savedValue);
    }

    dbContext.SaveChanges();
  }

  public virtual async Task SaveAsync(T value)
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    var savedValue = await dbContext.Set<T>().AsNoTracking().Where(t => t.Id == value.Id).FirstOrDefaultAsync();

    if (savedValue == null)
    {
      value.CreatedDate = DateTime.UtcNow;
      value.ModifiedDate = DateTime.UtcNow;

      dbContext.Set<T>().Add(value);
    }
    else
    {
      value.CreatedDate = savedValue.CreatedDate;
      savedValue = value;
      savedValue.ModifiedDate = DateTime.UtcNow;

      dbContext.Set<T>().Update(savedValue);
    }

    await dbContext.SaveChangesAsync();
  }

  public virtual void Save(List<T> entities)
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    foreach (var entity in entities)
    {
      // Each entity costs one lookup query, but all adds and updates go out in the single
      // SaveChanges below. An empty list issues no writes.
      var savedEntity = dbContext.Set<T>().AsNoTracking().Where(t => t.Id == entity.Id).FirstOrDefault();

      if (savedEntity == null)
      {
        entity.CreatedDate = DateTime.UtcNow;
        entity.ModifiedDate = DateTime.UtcNow;

        dbContext.Set<T>().Add(entity);
      }
      else
      {
        entity.CreatedDate = savedEntity.CreatedDate;
        savedEntity = entity;
        savedEntity.ModifiedDate = DateTime.UtcNow;

        // If two entries share an Id that already exists, the second Update throws, because the
        // context already tracks an instance with that key.
        dbContext.Set<T>().Update(savedEntity);
      }
    }

    dbContext.SaveChanges();
  }

  public virtual async Task SaveAsync(List<T> entities)
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    foreach (var entity in entities)
    {
      // This is the asynchronous form of the per-entity lookup and upsert above, with the same
      // single save at the end.
      var savedEntity = await dbContext.Set<T>().AsNoTracking().Where(t => t.Id == entity.Id).FirstOrDefaultAsync();

      if (savedEntity == null)
      {
        entity.CreatedDate = DateTime.UtcNow;
        entity.ModifiedDate = DateTime.UtcNow;

        dbContext.Set<T>().Add(entity);
      }
      else
      {
        entity.CreatedDate = savedEntity.CreatedDate;
        savedEntity = entity;
        savedEntity.ModifiedDate = DateTime.UtcNow;

        dbContext.Set<T>().Update(savedEntity);
      }
    }

    await dbContext.SaveChangesAsync();
  }

  public virtual T SaveAndReturnEntity(T value)
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    var savedValue = dbContext.Set<T>().AsNoTracking().Where(t => t.Id == value.Id).FirstOrDefault();

    if (savedValue == null)
    {
      value.CreatedDate = DateTime.UtcNow;
      value.ModifiedDate = DateTime.UtcNow;

      savedValue = value;
      dbContext.Set<T>().Add(savedValue);
    }
    else
    {
      value.CreatedDate = savedValue.CreatedDate;
      savedValue = value;
      savedValue.ModifiedDate = DateTime.UtcNow;

      dbContext.Set<T>().Update(savedValue);
    }

    dbContext.SaveChanges();

    // The returned object is the same instance that was passed in, now holding any store-generated
    // values that EF Core wrote back during SaveChanges.
    return savedValue;
  }

  public virtual async Task<T> SaveAndReturnEntityAsync(T value)
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    var savedValue = await dbContext.Set<T>().AsNoTracking().Where(t => t.Id == value.Id).FirstOrDefaultAsync();

    if (savedValue == null)
    {
      value.CreatedDate = DateTime.UtcNow;
      value.ModifiedDate = DateTime.UtcNow;

      savedValue = value;
      dbContext.Set<T>().Add(savedValue);
    }
    else
    {
      value.CreatedDate = savedValue.CreatedDate;
      savedValue = value;
      savedValue.ModifiedDate = DateTime.UtcNow;

      dbContext.Set<T>().Update(savedValue);
    }

    await dbContext.SaveChangesAsync();

    return savedValue;
  }

  public virtual void Delete(T value)
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    // Remove attaches the given instance and marks it Deleted, so only its key matters. If no row
    // matches, SaveChanges affects zero rows and EF Core raises a concurrency exception.
    dbContext.Set<T>().Remove(value);
    dbContext.SaveChanges();
  }

  public virtual async Task DeleteAsync(T value)
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    dbContext.Set<T>().Remove(value);
    await dbContext.SaveChangesAsync();
  }

  public virtual T GetEntity(int id)
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    // First throws when no row has this id, rather than returning null.
    return dbContext.Set<T>().AsNoTracking().Where(t => t.Id == id).First();
  }

  public virtual async Task<T> GetEntityAsync(int id)
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    return await dbContext.Set<T>().AsNoTracking().Where(t => t.Id == id).FirstAsync();
  }

  public virtual List<T> GetEntityList()
  {
    using var dbContext = dbContextFactory.CreateDbContext();
    // Ordering descending by ModifiedDate puts the most recently saved rows first.
    return dbContext.Set<T>().AsNoTracking().OrderByDescending(f => f.ModifiedDate).ToList();
  }

  public virtual async Task<List<T>> GetEntityListAsync()
  {
    using var dbContext = await dbContextFactory.CreateDbContextAsync();
    return await dbContext.Set<T>().AsNoTracking().OrderByDescending(f => f.ModifiedDate).ToListAsync();
  }
}
