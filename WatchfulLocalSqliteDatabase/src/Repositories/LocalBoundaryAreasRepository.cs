/*
 * Specialises the generic activatable project-area repository for BoundaryArea and passes the
 * context factory on to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalBoundaryAreasRepository : LocalActivatableProjectAreaRepository<BoundaryArea>
    {
        public LocalBoundaryAreasRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory) : base(dbContextFactory)
        {
        }
    }
}
