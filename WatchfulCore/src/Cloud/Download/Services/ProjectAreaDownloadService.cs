using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels.ProjectAreas;

namespace WatchfulCore.Cloud.Download.Services;

/// <summary>
/// Replaces the local copy of one kind of project area with the cloud's areas of the project.
/// </summary>
public class ProjectAreaDownloadService<T> where T : BaseProjectArea
{
    private readonly BaseProjectAreaRepository<T> projectAreaRepository;
    private readonly LocalBaseProjectAreaRepository<T> localProjectAreaRepository;

    /// <summary>
    /// The container holds only the concrete repositories (GuardAreasRepository,
    /// LocalGuardAreasRepository, ...), so the one for T is looked up by its base type.
    /// </summary>
    public ProjectAreaDownloadService(IServiceProvider serviceProvider)
    {
        projectAreaRepository = (BaseProjectAreaRepository<T>)GetRepository(serviceProvider, typeof(BaseProjectAreaRepository<T>));
        localProjectAreaRepository = (LocalBaseProjectAreaRepository<T>)GetRepository(serviceProvider, typeof(LocalBaseProjectAreaRepository<T>));
    }

    private static object GetRepository(IServiceProvider serviceProvider, Type baseType)
    {
        var repositoryType = baseType.Assembly.GetTypes().Single(t => !t.IsAbstract && baseType.IsAssignableFrom(t));
        return serviceProvider.GetService(repositoryType)
            ?? throw new InvalidOperationException($"{repositoryType.Name} is not registered.");
    }

    /// <summary>
    /// The cloud is read first, so a failed download leaves the stored areas as they were.
    /// </summary>
    public async Task<List<T>> DownloadAsync(int projectId)
    {
        var areas = await projectAreaRepository.GetProjectLinkedAreas(projectId);
        await localProjectAreaRepository.ClearProjectLinkedEntities(projectId);
        await localProjectAreaRepository.Save(areas);
        return areas;
    }
}
