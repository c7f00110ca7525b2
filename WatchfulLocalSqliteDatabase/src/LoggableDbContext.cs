/*
 * Shared abstract base for the application's Entity Framework database contexts.
 */
using Microsoft.EntityFrameworkCore;

namespace WatchfulLocalSqliteDatabase;

public abstract class LoggableDbContext : DbContext
{
}
