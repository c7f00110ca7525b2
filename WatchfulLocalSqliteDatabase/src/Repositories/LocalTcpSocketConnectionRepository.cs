/*
 * Ties the stream connection repository to TCP socket connections and adds no behaviour of its
 * own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalTcpSocketConnectionRepository : LocalStreamConnectionRepository<TcpSocketConnection>
{
    /// <summary>
    /// The typed logger is handed to the base class as a plain ILogger.
    /// </summary>
    public LocalTcpSocketConnectionRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory,
                                              ILogger<LocalTcpSocketConnectionRepository> logger) : base(dbContextFactory,
                                                                                               logger)
    {
    }
}
