/*
 * Draws each vessel as a polygon built from its VesselShape outline. It covers every vessel in
 * StaticState.Vessels whose isValid flag is set, plus the own vessel from OwnVesselService.
 * GetAllFeatures rebuilds the list on each call to GetExtent or GetFeaturesAsync, and each feature
 * carries its vessel under the vessel attribute.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Utilities;
using Microsoft.Extensions.Logging;
using WatchfulCore;
using WatchfulCore.Services;
using NetTopologySuite.Geometries;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class ScaledVesselProvider : IProvider
    {
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<ScaledVesselProvider> logger;

        public ScaledVesselProvider(OwnVesselService ownVesselService, ILogger<ScaledVesselProvider> logger)
        {
            this.ownVesselService = ownVesselService;
            this.logger = logger;
            CRS = "EPSG:4326";
        }

        public string CRS { get; set; }

        public MRect? GetExtent()
        {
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
                // The own vessel is added after this filter, so it is included without the isValid
                // check.
                var vesselsList = StaticState.Vessels.Values.Where(v => v.isValid).ToList();
                var ownVessel = ownVesselService.OwnVessel;
                if (ownVessel != null)
                    vesselsList.Add(ownVessel);
                // ToList forces the conversion inside the try, so a failure while building shapes
                // is logged and yields an empty array.
                return vesselsList.Select(ToScaledFeature).ToList();
            }
            catch (Exception e)
            {
                logger.LogError(e,$"[ScaledVesselProvider]: {e.Message}");
                return Array.Empty<IFeature>();
            }
        }

        private IFeature ToScaledFeature(Vessel vessel)
        {
            var featureGeometry = CreateScaledFeature(vessel);
            var feature = new Mapsui.Nts.GeometryFeature(featureGeometry);
            feature["vessel"] = vessel;
            return feature;
        }

        private NetTopologySuite.Geometries.Polygon CreateScaledFeature(Vessel vessel)
        {
            // The default result is an empty polygon, which is returned whenever the outline is
            // not usable.
            LinearRing ring = new NetTopologySuite.Geometries.LinearRing(Array.Empty<Coordinate>());
            var polygon = new NetTopologySuite.Geometries.Polygon(ring);

            var vesselShape = vessel.VesselShape;
            if (vesselShape.Count > 2)
            {
                // Each shape entry's second value becomes X, and its first value becomes Y.
                var coordinates = vesselShape.Select(e => new Coordinate(e[1], e[0])).ToArray();
                // A ring is built only from at least four points whose first and last are equal in
                // 2D. For example, a triangle given as A, B, C, A qualifies, while A, B, C does
                // not.
                if (coordinates.Length > 3 && coordinates[0].Equals2D(coordinates[coordinates.Length - 1]))
                    ring = new NetTopologySuite.Geometries.LinearRing(coordinates);
            }

            if (ring.IsClosed)
            {
                polygon = new NetTopologySuite.Geometries.Polygon(ring);
            }
            return polygon;
        }
    }
}
