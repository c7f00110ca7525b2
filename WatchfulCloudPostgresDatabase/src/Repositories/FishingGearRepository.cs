/*
 * Serves FishingGear through the two-way user-loggable repository, declaring only a constructor
 * that forwards the context factory and logger to the base.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class FishingGearRepository : UserLoggableTwoWayRepository<FishingGear>
    {
        public FishingGearRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
            ILogger<VesselsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
