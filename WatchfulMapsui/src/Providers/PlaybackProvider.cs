/*
 * Holds the points of the most recent playback event for the map. The constructor subscribes to
 * PlaybackEvent on the hub. Each event turns its VesselHistory records into point features,
 * replaces the whole stored set and its extent, then asks MapRefresher to redraw. GetFeaturesAsync
 * and GetExtent return whatever set was last stored.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulCore;
using WatchfulCore.EventHubs.PlaybackEvents;
using WatchfulModels;
using System;
using System.Collections.Concurrent;

namespace WatchfulMapsui.Providers
{
    public class PlaybackProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        private readonly PlaybackEventHub playbackEventHub;
        private readonly MapRefresher mapRefresher;
        private readonly ILogger<PlaybackProvider> logger;

        //is thread safe for add
        private ConcurrentBag<IFeature> features = new();
        private MRect? extent;
        
        public PlaybackProvider(PlaybackEventHub playbackEventHub, MapRefresher mapRefresher, ILogger<PlaybackProvider> logger)
        {
            this.playbackEventHub = playbackEventHub;
            this.mapRefresher = mapRefresher;
            this.logger = logger;
            // Subscribing here means the provider starts receiving events as soon as it is
            // constructed.
            this.playbackEventHub.Subscribe<PlaybackEvent>(e => HandlePlaybackEvent(e));
        }

        private void HandlePlaybackEvent(PlaybackEvent e)
        {
            logger.LogInformation($"PlaybackDataEvent in PlaybackListener: {e}");
            var vhs = e.Data.Select(v => ToFeature(v));
            AddFeatures(vhs);
            mapRefresher.Refresh();
        }

        private static PointFeature ToFeature(VesselHistory vesselHistory)
        {
            // Longitude is X and latitude Y, matching the EPSG:4326 CRS declared above.
            return new PointFeature(new MPoint(vesselHistory.Longitude, vesselHistory.Latitude));
        }

        public void AddFeatures(IEnumerable<IFeature> features)
        {
            try
            {
                // A fresh bag is filled and swapped into the field at the end, so a reader sees
                // either the old set or the new one rather than a partly filled one.
                var bag = new ConcurrentBag<IFeature>();
                foreach (var f in features)
                {
                    bag.Add(f);
                }

                // Features without an extent are left out of the bounds, and an empty input clears
                // the extent to null.
                if(features.Any())
                this.extent = new MRect(features.Where(f => f.Extent!=null).Select(f => f.Extent!));
                else
                    this.extent = null;
                this.features = bag;
            }
            catch (Exception e)
            {
                logger.LogError(e, $"[PlaybackProvider]: {e.Message}");
            }
        }

        public MRect? GetExtent()
        {
            return extent;
        }

        public Task<IEnumerable<IFeature>> GetFeaturesAsync(FetchInfo fetchInfo)
        {
            return Task.FromResult(this.features.Cast<IFeature>());
        }
    }
}
