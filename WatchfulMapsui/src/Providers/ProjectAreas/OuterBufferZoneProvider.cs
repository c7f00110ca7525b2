/*
 * Produces map features for outer buffer zones of the current project. Every guard area
 * contributes one feature, followed by each project point whose outer buffer zone is set. Each
 * feature draws the outer zone and keeps the whole area under "entity". The set is rebuilt from
 * the client project service on every fetch and every extent request, ignoring the fetch info.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using NetTopologySuite.Geometries;

namespace WatchfulMapsui.Providers.ProjectAreas
{
    public class OuterBufferZoneProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        readonly IClientProjectService clientProjectService;
        private readonly ILogger<OuterBufferZoneProvider> logger;

        public OuterBufferZoneProvider(IClientProjectService clientProjectService, ILogger<OuterBufferZoneProvider> logger)
        {
            this.clientProjectService = clientProjectService;
            this.logger = logger;
        }

        public MRect GetExtent()
        {
            // Null until the first feature, so a project with nothing to show yields a null
            // extent.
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
                // The AddRange calls enumerate the queries at once, keeping conversion errors
                // inside this try.
                var features = new List<GeometryFeature>();

                var project = clientProjectService.ClientProjectUser?.Project;

                if (project != null)
                {
                    // Guard areas are listed before points. With 1 guard area and 4 points, 2 of
                    // them with an outer zone, 3 features result.
                    features.AddRange(project.GuardAreas.Select(x => ToFeature(x)));

                    features.AddRange(
                        project.ProjectPoints
                            .Where(x => x.OuterBufferZone != null)
                            .Select(p => ToFeature(p)));
                }

                return features;
            }
            catch (Exception ex)
            {
                // On any failure the partial list is dropped and an empty one returned after
                // logging.
                logger.LogError(ex, $"[{nameof(OuterBufferZoneProvider)}]: {ex.Message}");
                return new List<IFeature>();
            }
        }

        /// <summary>
        /// Shared by guard areas and project points through the generic parameter. The feature's
        /// geometry is the outer buffer zone, while "entity" keeps the full area.
        /// </summary>
        static GeometryFeature ToFeature<TItem>(ProjectArea<TItem> projectArea) where TItem : Geometry
        {
            var feature = new GeometryFeature(projectArea.OuterBufferZone);

            feature["entity"] = projectArea;
            
            return feature;
        }
    }
}
