/*
 * Draws a track line for each vessel through its stored VesselHistory positions, covering the
 * vessels in StaticState.Vessels and the own vessel. Only vessels with at least two history
 * entries take part, since a line needs two points. GetExtent and GetFeaturesAsync both rebuild
 * the lines on every call.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Utilities;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Geometries;
using WatchfulCore;
using WatchfulCore.Services;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class VesselHistoryProvider : IProvider
    {
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<VesselHistoryProvider> logger;

        public VesselHistoryProvider(OwnVesselService ownVesselService, ILogger<VesselHistoryProvider> logger)
        {
            this.ownVesselService = ownVesselService;
            this.logger = logger;
            CRS = "EPSG:4326";
        }

        public string CRS { get; set; }

        public MRect? GetExtent()
        {
            // Null when no vessel has enough history.
            MRect? rect = null;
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
                // The two-entry minimum applies to both sources, so shorter histories are left off
                // the map instead of being drawn as single points.
                var vesselsList = StaticState.Vessels.Values.Where(v => v.VesselHistory.Count >= 2).ToList();
                var ownVessel = ownVesselService.OwnVessel;
                if (ownVessel != null && ownVessel.VesselHistory.Count >= 2)
                    vesselsList.Add(ownVessel);
                // ToList builds every line inside the try, so a failure is logged and returns an
                // empty list.
                return vesselsList.Select(ToFeature).ToList();
            }
            catch (Exception e)
            {
                logger.LogError(e,$"[VesselHistoryProvider]: {e.Message}");
                return new List<IFeature>();
            }
        }

        private Mapsui.Nts.GeometryFeature ToFeature(Vessel vessel)
        {
            return new Mapsui.Nts.GeometryFeature(ToLineString(vessel));
        }

        private static LineString ToLineString(Vessel vessel)
        {
            // Points follow the stored history order, with longitude as X and latitude as Y.
            return new LineString(vessel.VesselHistory.Select(h => new Coordinate(h.Longitude, h.Latitude)).ToArray());
        }
    }
}
