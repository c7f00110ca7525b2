/*
 * Serves LoggedVessel records through the user-loggable repository, declaring only a constructor
 * that forwards the context factory and logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class LoggedVesselsRepository : UserLoggableRepository<LoggedVessel>
    {
        public LoggedVesselsRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
            ILogger<VesselsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
