/*
 * Binds the generic project-area repository to GuardArea records; with no members of its own, all
 * querying and logging is inherited.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class GuardAreasRepository : BaseProjectAreaRepository<GuardArea>
    {
        public GuardAreasRepository(
            ILogger<GuardAreasRepository> logger,
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory) :
            base(logger, dbContextFactory)
        {
        }
    }
}
