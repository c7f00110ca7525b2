/*
 * Specializes the user-loggable repository for Trip records, declaring only a constructor that
 * forwards to the base.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class TripRepository : UserLoggableRepository<Trip>
    {
        public TripRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
            ILogger<TripRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
