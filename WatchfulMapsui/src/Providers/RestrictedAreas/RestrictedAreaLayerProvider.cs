/*
 * Exposes the restricted areas held in the StaticState dictionary as plain geometry features.
 * Unlike the project area providers, no model object is attached to the features. Every fetch and
 * every extent request reads the dictionary's current values, and the fetch info is ignored.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using NetTopologySuite.Geometries;
using WatchfulModels.ProjectAreas;

namespace WatchfulMapsui.Providers.RestrictedAreas
{
    public class RestrictedAreaLayerProvider : IProvider
    {
        public string CRS { get; set; }

        readonly ILogger<RestrictedAreaLayerProvider> logger;

        public RestrictedAreaLayerProvider(ILogger<RestrictedAreaLayerProvider> logger)
        {
            this.logger = logger;
            CRS = "EPSG:4326";
        }

        public MRect GetExtent()
        {
            // Null until the first feature, so an empty dictionary gives a null extent.
            MRect? extent = null;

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

        private IEnumerable<IFeature> GetAllFeatures()
        {
            try
            {
                // The Select is deferred, so areas are read and converted when the caller
                // enumerates. Each enumeration therefore sees the dictionary as it is at that
                // moment.
                return StaticState.RestrictedAreas.Values.Select(g => ToFeature(g));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[{nameof(RestrictedAreaLayerProvider)}]: {ex.Message}");
                return new List<IFeature>();
            }
        }

        private GeometryFeature ToFeature(RestrictedArea restrictedArea)
        {
            var geometry = restrictedArea.Geometry;

            // Only the geometry is carried over. Feature attributes stay empty.
            return new GeometryFeature(geometry); 
        }
    }
}
