/*
 * Applies the versioned two-way merge to Wildlife records, so a stored copy with a higher
 * ServerVersionNumber blocks the save and marks the record MergeConflict.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.Wildlife;

namespace WatchfulCloudPostgresDatabase.Repositories;

#pragma warning disable IDE0060
public class WildlifeRepository : UserLoggableTwoWayRepository<Wildlife>
{
    public WildlifeRepository(IDbContextFactory<CloudPostgresDbContext> dbContextFactory,
        ILogger<VesselsRepository> logger) : base(dbContextFactory, logger)
    {
    }
}
