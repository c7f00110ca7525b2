// Stand-in for Laraue.EfCoreTriggers.PostgreSql (not served here): only UsePostgreSqlTriggers,
// which CloudPostgresDbContext calls. The code declares no trigger, so there is nothing to register.
using Microsoft.EntityFrameworkCore;

namespace Laraue.EfCoreTriggers.PostgreSql.Extensions;

public static class PostgreSqlTriggersExtensions
{
    public static DbContextOptionsBuilder UsePostgreSqlTriggers(this DbContextOptionsBuilder optionsBuilder)
    {
        return optionsBuilder;
    }
}
