/*
 * Reads the complete turtle species list from the local database without change tracking. Each
 * call uses its own context from the factory and disposes it before returning.
 */
using Microsoft.EntityFrameworkCore;

using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalTurtleSpeciesRepository
{
    private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;
    
    public LocalTurtleSpeciesRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
    }

    /// <summary>
    /// Returns every species row, and an empty table gives an empty list rather than null.
    /// </summary>
    public List<TurtleSpecies> GetEntityList()
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        return dbContext.TurtleSpecies.AsNoTracking()
                                      .ToList();
    }

    public async Task<List<TurtleSpecies>> GetEntityListAsync()
    {
        using var dbContext = await dbContextFactory.CreateDbContextAsync();
        return await dbContext.TurtleSpecies.AsNoTracking()
                                            .ToListAsync();
    }
}
