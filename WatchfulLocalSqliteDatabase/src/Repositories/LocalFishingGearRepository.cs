/*
 * Specialises the generic two-way user-loggable repository for FishingGear and passes the context
 * factory and a typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalFishingGearRepository : LocalUserLoggableTwoWayRepository<FishingGear>
    {
        public LocalFishingGearRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalFishingGearRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
