/*
 * Exposes the base user-loggable repository behaviour for WeatherEvent records unchanged; the
 * constructor only forwards the context factory and logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories;

#pragma warning disable IDE0060
public class WeatherEventsRepository : UserLoggableRepository<WeatherEvent>
{
    public WeatherEventsRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
        ILogger<VesselsRepository> logger) : base(dbContextFactory, logger)
    {
    }
}
