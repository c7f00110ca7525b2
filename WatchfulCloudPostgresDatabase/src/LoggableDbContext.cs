/*
 * Empty abstract DbContext base from which the cloud Postgres context derives.
 */
using Microsoft.EntityFrameworkCore;

namespace WatchfulCloudPostgresDatabase;

public abstract class LoggableDbContext : DbContext
{
}
