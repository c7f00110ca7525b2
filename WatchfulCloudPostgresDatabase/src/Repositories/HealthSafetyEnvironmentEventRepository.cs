/*
 * Specializes the user-loggable repository for HealthSafetyEnvironmentEvent records; the
 * constructor only forwards its context factory and logger, so every operation is inherited.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class HealthSafetyEnvironmentEventRepository : UserLoggableRepository<HealthSafetyEnvironmentEvent>
    {
        public HealthSafetyEnvironmentEventRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
            ILogger<HealthSafetyEnvironmentEventRepository> logger) :
            base(dbContextFactory, logger)
        {
        }
    }
}
