/*
 * Builds one map feature per guard area of the current client project, using each area's own
 * geometry and storing the area under "entity". GetFeaturesAsync returns the whole set regardless
 * of the fetch info. GetExtent joins the extents of a freshly built copy of that set. No state is
 * kept between calls apart from the injected services.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulMapsui.Providers.ProjectAreas
{
    public class CableProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";

        readonly IClientProjectService clientProjectService;
        private readonly ILogger<CableProvider> logger;

        public CableProvider(IClientProjectService clientProjectService, ILogger<CableProvider> logger)
        {
            this.clientProjectService = clientProjectService;
            this.logger = logger;
        }

        public MRect GetExtent()
        {
            // Null until the first feature, so an empty project gives a null extent.
            MRect extent = null;

            foreach (var feature in GetAllFeatures())
            {
                if (extent is null) extent = feature.Extent;
                else extent = extent.Join(feature.Extent);
            }

            return extent;
        }

        public Task<IEnumerable<IFeature>> GetFeaturesAsync(FetchInfo fetchInfo)
        {
            return Task.FromResult(GetAllFeatures());
        }

        IEnumerable<IFeature> GetAllFeatures()
        {
            try
            {
                // Built eagerly inside the try, so faults in the project data are caught here
                // rather than during the caller's enumeration.
                var features = new List<GeometryFeature>();

                // No user or no project leaves the list empty.
                var project = clientProjectService.ClientProjectUser?.Project;

                if (project != null)
                {
                    foreach (var guardArea in project.GuardAreas)
                    {
                        var feature = ToFeature(guardArea);

                        features.Add(feature);
                    }
                }

                return features;
            }
            catch (Exception ex)
            {
                // Logs and returns an empty list, so a failure reaches the map as no features
                // rather than as an exception.
                logger.LogError(ex, $"[{nameof(CableProvider)}]: {ex.Message}");
                return new List<IFeature>();
            }
        }

        GeometryFeature ToFeature(GuardArea guardArea)
        {
            var feature = new GeometryFeature(guardArea.Geometry);
            
            // The guard area travels with the feature under "entity" for code that inspects map
            // features.
            feature["entity"] = guardArea;
            
            return feature;
        }
    }
}
