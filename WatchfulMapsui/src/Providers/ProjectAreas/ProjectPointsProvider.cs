/*
 * Supplies the current project's points as map features in EPSG:4326. Every call reads the project
 * afresh from the client project service, so the features follow whatever project the user has
 * now. GetExtent and GetFeaturesAsync both rebuild the list through GetAllFeatures, which logs any
 * failure and returns an empty list.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulMapsui.Providers.ProjectAreas;


public class ProjectPointsProvider : IProvider
{
    public string CRS { get; set; } = "EPSG:4326";

    private readonly IClientProjectService clientProjectService;
    private readonly ILogger<ProjectPointsProvider> logger;

    public ProjectPointsProvider(
            IClientProjectService clientProjectService,
            ILogger<ProjectPointsProvider> logger
        )
    {
        this.clientProjectService = clientProjectService;
        this.logger = logger;
    }

    public MRect GetExtent()
    {
        MRect? extent = null;
        // Joins each feature's extent into a running box; with no features the loop never assigns,
        // and null is returned.
        foreach (var feature in GetAllFeatures())
        {
            if (extent is null)
            {
                extent = feature.Extent;
            }
            else
            {
                extent = extent.Join(feature.Extent);
            }
        }
        return extent!;
    }

    public Task<IEnumerable<IFeature>> GetFeaturesAsync(FetchInfo fetchInfo)
    {
        // Ignores fetchInfo and returns every feature in an already completed task.
        return Task.FromResult((IEnumerable<IFeature>)GetAllFeatures());
    }

    private IEnumerable<IFeature> GetAllFeatures()
    {
        try
        {
            var features = new List<GeometryFeature>();
            // With no user or no project, the list stays empty.
            var project = clientProjectService.ClientProjectUser?.Project;
            if(project is not null)
            {
                // Points without a GeometryBuffer are skipped. AddRange enumerates the query
                // inside the try, so an exception from ToFeature is also caught.
                features.AddRange(project.ProjectPoints
                    .Where(x => x.GeometryBuffer != null)
                    .Select(ToFeature));
            }
            return features;
        }
        catch (Exception e)
        {
            logger.LogError(e, $"[{nameof(ProjectPointsProvider)}]: " + e.Message);
            return new List<GeometryFeature>();
        }
    }

    private GeometryFeature ToFeature(WatchfulModels.ProjectAreas.ProjectPoint projectPoint)
    {
        return new GeometryFeature(projectPoint.GeometryBuffer!);
    }
}
