/*
 * Exposes the own vessel as at most one OwnVesselFeature, taken fresh from OwnVesselService each
 * time it is asked for. The feature exists only when an own vessel is set and its datastream is
 * checked. Otherwise GetExtent returns null and GetFeaturesAsync returns an empty list.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class OwnVesselProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<OwnVesselProvider> logger;

        public OwnVesselProvider(OwnVesselService ownVesselService,ILogger<OwnVesselProvider> logger)
        {
            this.ownVesselService = ownVesselService;
            this.logger = logger;
        }

        public MRect? GetExtent()
        {
            MRect? rect = null;
            var feature = GetFeature();
            if (feature != null)
                rect = feature.Extent;
            return rect;
        }

        public async Task<IEnumerable<IFeature>> GetFeaturesAsync(FetchInfo fetchInfo)
        {
            try
            {
                // GetFeature runs synchronously here; Task.FromResult only gives the await an
                // already completed task.
                var feature = await Task.FromResult(GetFeature());
                if (feature != null)
                     return new[] { feature };
               
                return Enumerable.Empty<IFeature>();
            }
            catch (Exception e)
            {
                logger.LogError(e,$"[OwnVesselProvider]: {e.Message}");
                return Enumerable.Empty<IFeature>();
            }
        }

        private IFeature? GetFeature()
        {
            var ownVessel = ownVesselService.OwnVessel;
            // Both conditions are needed, so a known own vessel whose datastream is unchecked is
            // not shown.
            if (ownVessel != null && ownVesselService.IsOwnVesselDatastreamChecked)
            {
                return new OwnVesselFeature(ownVessel);
            }
            else
            {
                return null;
            }
        }
    }
}
