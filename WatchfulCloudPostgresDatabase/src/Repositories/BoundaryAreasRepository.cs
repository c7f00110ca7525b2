/*
 * Binds the generic project-area repository to BoundaryArea records; it adds no members, so every
 * query and log call is inherited.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Npgsql.EntityFrameworkCore.PostgreSQL;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class BoundaryAreasRepository : BaseProjectAreaRepository<BoundaryArea>
    {

        /// <summary>
        /// The logger comes first and the context factory second, the order
        /// BaseProjectAreaRepository takes.
        /// </summary>
        public BoundaryAreasRepository(
            ILogger<BoundaryAreasRepository> logger,
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory) :
            base(logger, dbContextFactory)
        {
        }
    }
}
