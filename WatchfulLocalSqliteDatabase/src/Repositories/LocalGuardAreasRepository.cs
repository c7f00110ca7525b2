/*
 * Specialises the generic activatable project-area repository for GuardArea and passes the context
 * factory on to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalGuardAreasRepository : LocalActivatableProjectAreaRepository<GuardArea>
    {
        public LocalGuardAreasRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory) : base(dbContextFactory)
        {
        }
    }
}
