/*
 * Draws each valid vessel's position history from StaticState as one multipoint feature. Every
 * recorded position becomes a point. The list is rebuilt on each fetch and extent request, and the
 * fetch info is ignored.
 */
using Microsoft.Extensions.Logging;
using NetTopologySuite.Geometries;
using WatchfulCore;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Providers;
using WatchfulModels;

namespace WatchfulMapsui.Providers
{
    public class VesselTrackProvider : IProvider
    {
        public string CRS { get; set; }

        readonly ILogger<VesselTrackProvider> logger;

        public VesselTrackProvider(ILogger<VesselTrackProvider> logger)
        {
            this.logger = logger;
            CRS = "EPSG:4326";
        }

        public MRect GetExtent()
        {
            // Null until the first track, so no valid vessels means a null extent.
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
                // ToList forces conversion inside the try, so errors in vessel history are logged
                // here. One feature results per valid vessel.
                return StaticState.Vessels.Values.Where(v => v.isValid).Select(ToMultiPointFeatures).ToList();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[{nameof(VesselTrackProvider)}]: {ex.Message}");
                // Logs and returns an empty list instead of rethrowing.
                return new List<IFeature>();
            }
        }

        private GeometryFeature ToMultiPointFeatures(Vessel vessel)
        {
            return new GeometryFeature(ToMultiPoint(vessel));
        }

        static MultiPoint ToMultiPoint(Vessel vessel)
        {
            // Longitude is the X ordinate and latitude the Y. A history of 5 entries gives a
            // multipoint of 5 points.
            return new MultiPoint(vessel.VesselHistory.Select(h => new Point(new Coordinate(h.Longitude, h.Latitude))).ToArray());
        }
    }
}
