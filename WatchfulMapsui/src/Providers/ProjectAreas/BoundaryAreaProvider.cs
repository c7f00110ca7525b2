/*
 * Supplies the map with one geometry feature per boundary area of the current client project, and
 * stores each area on its feature under the "entity" key. GetFeaturesAsync ignores the fetch info
 * and returns the full set in an already-completed task. GetExtent unions the extents of the same
 * set. Both rebuild the list from the client project service on every call, so no state is cached
 * between fetches.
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
    public class BoundaryAreaProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        readonly IClientProjectService clientProjectService;
        private readonly ILogger<BoundaryAreaProvider> logger;

        public BoundaryAreaProvider(IClientProjectService clientProjectService, ILogger<BoundaryAreaProvider> logger)
        {
            this.clientProjectService = clientProjectService;
            this.logger = logger;
        }

        public MRect GetExtent()
        {
            // Starts as null so the first feature seeds the extent. With no project or no areas
            // the loop never runs and null is returned.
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
                // The list is filled eagerly, so an exception from the project data is raised
                // inside this try and not later in the caller.
                var features = new List<GeometryFeature>();

                // A missing project user or project yields an empty list rather than an error.
                var project = clientProjectService.ClientProjectUser?.Project;

                if (project != null)
                {
                    foreach (var boundaryArea in project.BoundaryAreas)
                    {
                        var feature = ToFeature(boundaryArea);

                        features.Add(feature);
                    }
                }

                return features;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get an empty list instead of
                // an exception.
                logger.LogError(ex, $"[{nameof(BoundaryAreaProvider)}]: {ex.Message}");
                return new List<IFeature>();
            }
        }

        GeometryFeature ToFeature(BoundaryArea boundaryArea)
        {
            var feature = new GeometryFeature(boundaryArea.Geometry);

            // Keeps the source model on the feature so code handed the feature can get back to the
            // boundary area.
            feature["entity"] = boundaryArea;

            return feature;
        }
    }
}
