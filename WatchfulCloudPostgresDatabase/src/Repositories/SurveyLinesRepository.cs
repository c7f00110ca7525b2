/*
 * Binds the generic project-area repository to SurveyLine records; it adds no members, so every
 * query and log call is inherited.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class SurveyLinesRepository : BaseProjectAreaRepository<SurveyLine>
    {
        public SurveyLinesRepository(
            ILogger<SurveyLinesRepository> logger,
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory) :
            base(logger, dbContextFactory)
        {
        }
    }
}
