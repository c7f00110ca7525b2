using WatchfulCore.Cloud.Download.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulCore.ProjectAreas;

/// <summary>
/// Downloads the chosen project's areas into the local database, hands them to the project and
/// keeps track of the active area (a guard area or a boundary area).
/// </summary>
public class ProjectAreasService
{
    private readonly ProjectAreaDownloadService<GuardArea> guardAreaDownloadService;
    private readonly ProjectAreaDownloadService<SurveyLine> surveyLineDownloadService;
    private readonly ProjectAreaDownloadService<ProjectPoint> projectPointDownloadService;
    private readonly ProjectAreaDownloadService<BoundaryArea> boundaryAreaDownloadService;
    private readonly LocalGuardAreasRepository localGuardAreasRepository;
    private readonly LocalBoundaryAreasRepository localBoundaryAreasRepository;
    private readonly LocalSurveyLinesRepository localSurveyLinesRepository;
    private readonly LocalProjectPointsRepository localProjectPointsRepository;

    public ProjectAreasService(
        ProjectAreaDownloadService<GuardArea> guardAreaDownloadService,
        ProjectAreaDownloadService<SurveyLine> surveyLineDownloadService,
        ProjectAreaDownloadService<ProjectPoint> projectPointDownloadService,
        ProjectAreaDownloadService<BoundaryArea> boundaryAreaDownloadService,
        LocalGuardAreasRepository localGuardAreasRepository,
        LocalBoundaryAreasRepository localBoundaryAreasRepository,
        LocalSurveyLinesRepository localSurveyLinesRepository,
        LocalProjectPointsRepository localProjectPointsRepository)
    {
        this.guardAreaDownloadService = guardAreaDownloadService;
        this.surveyLineDownloadService = surveyLineDownloadService;
        this.projectPointDownloadService = projectPointDownloadService;
        this.boundaryAreaDownloadService = boundaryAreaDownloadService;
        this.localGuardAreasRepository = localGuardAreasRepository;
        this.localBoundaryAreasRepository = localBoundaryAreasRepository;
        this.localSurveyLinesRepository = localSurveyLinesRepository;
        this.localProjectPointsRepository = localProjectPointsRepository;
    }

    /// <summary>
    /// Fills the project's area lists from the local database. The guard and boundary areas are
    /// returned as the areas that can be made active.
    /// </summary>
    public async Task<List<IActivatableArea>> AssignLocalProjectAreas(Project project)
    {
        var guardAreas = await localGuardAreasRepository.GetProjectLinkedAreas(project.Id);
        var boundaryAreas = await localBoundaryAreasRepository.GetProjectLinkedAreas(project.Id);
        project.GuardAreas = guardAreas;
        project.BoundaryAreas = boundaryAreas;
        project.SurveyLines = await localSurveyLinesRepository.GetProjectLinkedAreas(project.Id);
        project.ProjectPoints = await localProjectPointsRepository.GetProjectLinkedAreas(project.Id);

        return guardAreas.Cast<IActivatableArea>().Concat(boundaryAreas).ToList();
    }

    /// <summary>
    /// Without a chosen project nothing is downloaded. A failing download throws, and the kinds
    /// downloaded before it stay replaced.
    /// </summary>
    public async Task DownloadProjectAreas(IClientProjectService clientProjectService)
    {
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        if (projectId == null) return;

        await guardAreaDownloadService.DownloadAsync(projectId.Value);
        await surveyLineDownloadService.DownloadAsync(projectId.Value);
        await projectPointDownloadService.DownloadAsync(projectId.Value);
        await boundaryAreaDownloadService.DownloadAsync(projectId.Value);
    }

    /// <summary>
    /// Stores the area as the project's only active one and returns the stored area.
    /// </summary>
    public async Task<IActivatableArea> SetActiveAreaAsync(IActivatableArea area)
    {
        return area switch
        {
            GuardArea guardArea => await localGuardAreasRepository.SetActiveAsync(guardArea.Guid, guardArea.ClientId, guardArea.ProjectId),
            BoundaryArea boundaryArea => await localBoundaryAreasRepository.SetActiveAsync(boundaryArea.Guid, boundaryArea.ClientId, boundaryArea.ProjectId),
            _ => throw new ArgumentException($"{area.GetType().Name} cannot be an active area.")
        };
    }
}
