/*
 * Specialises the generic stream connection repository for SerialPortConnection and passes the
 * context factory and a typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalSerialPortConnectionRepository : LocalStreamConnectionRepository<SerialPortConnection>
    {
        public LocalSerialPortConnectionRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalSerialPortConnectionRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
