/*
 * Reads the whole seal species table, with a blocking and an awaitable variant. Each call creates
 * and disposes its own context from the factory. AsNoTracking returns entities that no context is
 * watching, so changes made to them are not saved by these calls.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalSealSpeciesRepository
    {
        private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

        public LocalSealSpeciesRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public List<SealSpecies> GetEntityList()
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            return dbContext.SealSpecies.AsNoTracking().ToList();
        }

        public async Task<List<SealSpecies>> GetEntityListAsync()
        {
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            return await dbContext.SealSpecies.AsNoTracking().ToListAsync();
        }
    }
}
