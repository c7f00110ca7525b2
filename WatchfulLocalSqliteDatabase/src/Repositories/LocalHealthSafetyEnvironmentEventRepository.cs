/*
 * Specialises the generic user-loggable repository for HealthSafetyEnvironmentEvent and passes the
 * context factory and a typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalHealthSafetyEnvironmentEventRepository : LocalUserLoggableRepository<HealthSafetyEnvironmentEvent>
    {
        public LocalHealthSafetyEnvironmentEventRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalHealthSafetyEnvironmentEventRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
