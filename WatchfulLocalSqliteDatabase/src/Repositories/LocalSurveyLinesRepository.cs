/*
 * Binds the project-area repository base to survey lines and passes on only the context factory.
 */
using Microsoft.EntityFrameworkCore;

using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalSurveyLinesRepository : LocalBaseProjectAreaRepository<SurveyLine>
{
    public LocalSurveyLinesRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory) : base(dbContextFactory) 
    {
    }
}
