/*
 * Specialises the generic base project-area repository for ProjectPoint and passes the context
 * factory on to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalProjectPointsRepository : LocalBaseProjectAreaRepository<ProjectPoint>
    {
        public LocalProjectPointsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory) : base(dbContextFactory)
        {
        }
    }
}
