/*
 * Builds one map line feature per vessel in the shared StaticState.Vessels collection. The line
 * links the vessel's position to the point stored in its ActiveAreaDistanceBearing, but only when
 * that point is closer than the configured GuardAreaLineDistance. GetExtent and GetFeaturesAsync
 * both rebuild the features through GetAllFeatures on every call, so results follow the current
 * vessel state and configuration. The fetch info is not used for filtering.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts.Extensions;
using Mapsui.Providers;
using NetTopologySuite.Geometries;
using WatchfulCore;
using WatchfulModels.Extensions;
using LineString = NetTopologySuite.Geometries.LineString;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class GuardAreaDistanceProvider:IProvider
    {
        private readonly IConfiguration configuration;
        private readonly ILogger<GuardAreaDistanceProvider> logger;

        public GuardAreaDistanceProvider(IConfiguration configuration, ILogger<GuardAreaDistanceProvider> logger)
        {
            this.configuration = configuration;
            this.logger = logger;
            CRS = "EPSG:4326";
        }

        public string CRS { get; set; }

        public MRect? GetExtent()
        {
            // Stays null when there are no vessels; otherwise it starts from the first feature's
            // extent and is widened by each later one.
            MRect? rect=null;
            var features = GetAllFeatures();
            foreach (var feature in features)
            {
                if (rect == null)
                    rect = feature.Extent;
                else
                    rect = rect.Join(feature.Extent);
            }

            return rect;
        }

        public Task<IEnumerable<IFeature>> GetFeaturesAsync(FetchInfo fetchInfo)
        {

            var features = GetAllFeatures();
            return Task.FromResult(features);
        }

        private IEnumerable<IFeature> GetAllFeatures()
        {
            try
            {
                // The setting is read on every call, so a changed value takes effect on the next
                // fetch. The Select below is lazy and runs again each time the caller enumerates
                // the result.
                var guardAreaLineDistance = configuration.GetDouble("GuardAreaLineDistance");
                return StaticState.Vessels.Values.Select(v => ToGuardAreaDistanceFeature(v,guardAreaLineDistance));
            }
            catch (Exception e)
            {
                logger.LogError(e,$"[GuardAreaDistanceProvider]: {e.Message}");
                return new List<IFeature>();
            }
        }

        private IFeature ToGuardAreaDistanceFeature(Vessel vessel, double guardAreaLineDistance)
        {
            var featureGeometry = CreateGuardAreaDistanceLine(vessel,guardAreaLineDistance);
            var feature = new Mapsui.Nts.GeometryFeature(featureGeometry);
            // The vessel travels with the feature under this key, and the polygon attribute is set
            // to false. A feature is produced for every vessel, even when its line is empty.
            feature["Guard Area Distance"] = vessel;
            feature["polygon"] = false;
            return feature;
        }

        private static LineString CreateGuardAreaDistanceLine(Vessel vessel, double guardAreaLineDistance)
        {
            // Starts as an empty line, which is what is returned unless both conditions below
            // hold.
            var lineString = new LineString(Array.Empty<Coordinate>());
            // A Y of zero skips the line, and so does a distance at or above the limit. For
            // example, with a limit of 500, a distance of 320 draws the line and a distance of 500
            // does not.
            if(vessel.ActiveAreaDistanceBearing.Point.Y!=0 && vessel.ActiveAreaDistanceBearing.Distance<guardAreaLineDistance)
            {
                var vesselPosition = new MPoint(vessel.Longitude, vessel.Latitude).ToCoordinate();
                // X is read as longitude and Y as latitude, the same order as the vessel position
                // above.
                var vesselAreaDistancePosition = new MPoint(vessel.ActiveAreaDistanceBearing.Point.X, vessel.ActiveAreaDistanceBearing.Point.Y).ToCoordinate();
                lineString= new LineString(new []{vesselPosition,vesselAreaDistancePosition});
            }

            return lineString;
        }
    }
}
