/*
 * Repository for weather events in the local SQLite database; all reads and writes come from the
 * generic user-loggable base, with only the context factory and logger passed through.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalWeatherEventsRepository : LocalUserLoggableRepository<WeatherEvent>
    {
        public LocalWeatherEventsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalWeatherEventsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
