/*
 * Base repository for project-area types that reads the areas linked to a project, using
 * short-lived contexts from the factory.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Repositories;

public abstract class BaseProjectAreaRepository<T> where T : BaseProjectArea
{
    protected readonly ILogger logger;
    protected readonly IDbContextFactory<CloudPostgresDbContext> dbContextFactory;
    
    public BaseProjectAreaRepository(ILogger logger, IDbContextFactory<CloudPostgresDbContext> dbContextFactory)
    {
        this.logger = logger;
        this.dbContextFactory = dbContextFactory;
    }
    
    public virtual async Task<List<T>> GetProjectLinkedAreas(int projectId)
    {
        // Each call creates and disposes its own context, so repository instances hold no database
        // state.
        using var dbCtx = await dbContextFactory.CreateDbContextAsync();
        
        try
        {
            // Results are untracked, so changes to them are not saved by this context; a project
            // with no areas yields an empty list.
            return await dbCtx.Set<T>().AsNoTracking()
                .Where(t => t.ProjectId == projectId)
                .ToListAsync();
        }
        catch (Exception e)
        {
            logger.LogError(e.Message);
            throw new Exception("Failed to download project areas", e);
        }
    }
}
