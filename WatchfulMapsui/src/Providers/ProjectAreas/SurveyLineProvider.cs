/*
 * Supplies the current project's survey lines as map features in EPSG:4326, read afresh from the
 * client project service on each call. GetExtent and GetFeaturesAsync both go through
 * GetAllFeatures, which logs any exception and returns an empty list instead.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulMapsui.Providers.ProjectAreas;


public class SurveyLineProvider : IProvider
{
    public string CRS { get; set; } = "EPSG:4326";

    private readonly IClientProjectService clientProjectService;
    private readonly ILogger<SurveyLineProvider> logger;

    public SurveyLineProvider(
            IClientProjectService clientProjectService,
            ILogger<SurveyLineProvider> logger
        )
    {
        this.clientProjectService = clientProjectService;
        this.logger = logger;
    }

    public MRect GetExtent()
    {
        // Starts from the first feature's extent and joins each one after it; with no features,
        // null is returned.
        MRect? extent = null;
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
        // Returns every survey line whatever fetchInfo holds, wrapped in a completed task.
        return Task.FromResult((IEnumerable<IFeature>)GetAllFeatures());
    }

    private IEnumerable<IFeature> GetAllFeatures()
    {
        try
        {
            var features = new List<GeometryFeature>();
            var project = clientProjectService.ClientProjectUser?.Project;
            if (project is not null)
            {
                // No filter is applied here; every survey line is passed to ToFeature. AddRange
                // enumerates inside the try, so conversion errors are caught.
                features.AddRange(project.SurveyLines.Select(ToFeature));
            }
            return features;
        }
        catch (Exception e)
        {
            logger.LogError(e, $"[{nameof(SurveyLineProvider)}]: " + e.Message);
            return new List<GeometryFeature>();
        }
    }

    private GeometryFeature ToFeature(SurveyLine surveyLine)
    {
        // Wraps the survey line's Geometry in a feature and adds no attributes.
        return new GeometryFeature(surveyLine.Geometry);
    }
}
