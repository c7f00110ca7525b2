/*
 * Reads the whole bird species table, with a blocking and an awaitable variant. Each call creates
 * and disposes its own context from the factory. AsNoTracking returns entities that no context is
 * watching, so changes made to them are not saved by these calls.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalBirdSpeciesRepository
    {
        private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

        public LocalBirdSpeciesRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public List<BirdSpecies> GetEntityList()
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            return dbContext.BirdSpecies.AsNoTracking().ToList();
        }

        public async Task<List<BirdSpecies>> GetEntityListAsync()
        {
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            return await dbContext.BirdSpecies.AsNoTracking().ToListAsync();
        }
    }
}
