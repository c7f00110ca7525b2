/*
 * Exposes the base user-loggable repository behaviour for VesselStatus records unchanged; the
 * constructor only forwards the context factory and logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories;

#pragma warning disable IDE0060
public class VesselStatusRepository : UserLoggableRepository<VesselStatus>
{
    public VesselStatusRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
        ILogger<VesselStatusRepository> logger) : base(dbContextFactory, logger)
    {
    }
}
