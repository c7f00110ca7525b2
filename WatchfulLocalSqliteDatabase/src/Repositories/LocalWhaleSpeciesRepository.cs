/*
 * Reads the whale species list from the local SQLite database in synchronous and asynchronous
 * form. Each call opens its own context, loads every row without change tracking and disposes the
 * context, so the returned objects are detached and nothing here writes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalWhaleSpeciesRepository
    {
        private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

        public LocalWhaleSpeciesRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public List<WhaleSpecies> GetEntityList()
        {
            using var dbContext = dbContextFactory.CreateDbContext();
            return dbContext.WhaleSpecies.AsNoTracking().ToList();
        }

        public async Task<List<WhaleSpecies>> GetEntityListAsync()
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            return await dbContext.WhaleSpecies.AsNoTracking().ToListAsync();
        }
    }
}
