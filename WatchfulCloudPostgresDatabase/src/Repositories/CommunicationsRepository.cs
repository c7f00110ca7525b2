/*
 * Specializes the user-loggable repository for Communication records; only a constructor is
 * declared, so all behavior comes from UserLoggableRepository.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class CommunicationsRepository : UserLoggableRepository<Communication>
    {
        public CommunicationsRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
            ILogger<CommunicationsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
