/*
 * Specialises the generic user-loggable repository for LoggedVessel and passes the context factory
 * and a typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalLoggedVesselsRepository : LocalUserLoggableRepository<LoggedVessel>
    {
        public LocalLoggedVesselsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalLoggedVesselsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
