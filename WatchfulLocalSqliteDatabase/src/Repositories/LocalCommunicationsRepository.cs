/*
 * Specialises the generic user-loggable repository for Communication and passes the context
 * factory and a typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalCommunicationsRepository : LocalUserLoggableRepository<Communication>
    {
        public LocalCommunicationsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalCommunicationsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
