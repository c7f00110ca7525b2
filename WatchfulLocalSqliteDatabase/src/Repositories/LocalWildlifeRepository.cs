/*
 * Repository for wildlife records in the local SQLite database; all behaviour comes from the
 * generic two-way user-loggable base, with the context factory and logger passed through.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.Wildlife;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalWildlifeRepository : LocalUserLoggableTwoWayRepository<Wildlife>
    {
        public LocalWildlifeRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalWildlifeRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
