/*
 * Supplies logged vessel records from the local repository as map features. They are gated the
 * same way as the HSE events: the logged-vessels filter must be on, the user logged in, and the
 * client id, project id and own vessel MMSI all known. Each record yields two features, a plain
 * geometry feature for its Shape and a LoggedVesselFeature. So n records give 2n features, with
 * all shapes ahead of all markers. GetExtent and GetFeaturesAsync run the query again through
 * GetAllFeatures on every call.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts.Extensions;
using Mapsui.Providers;
using Mapsui.Utilities;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Geometries;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using WatchfulModels.Enums;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class LoggedVesselProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
        private readonly ILogger<LoggedVesselProvider> logger;
        private readonly UserState userState;
        private readonly IClientProjectService clientProjectService;
        private readonly OwnVesselService ownVesselService;
        private readonly MapEntityFiltersService mapEntityFiltersService;

        public LoggedVesselProvider(LocalLoggedVesselsRepository localLoggedVesselsRepository, ILogger<LoggedVesselProvider> logger, UserState userState, IClientProjectService clientProjectService, OwnVesselService ownVesselService, MapEntityFiltersService mapEntityFiltersService)
        {
            this.localLoggedVesselsRepository = localLoggedVesselsRepository;
            this.logger = logger;
            this.userState = userState;
            this.clientProjectService = clientProjectService;
            this.ownVesselService = ownVesselService;
            this.mapEntityFiltersService = mapEntityFiltersService;
        }

        public MRect? GetExtent()
        {
            // Null when nothing passes the gates; otherwise the union of every shape and marker
            // extent.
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
                // With this filter off, nothing below runs and no features are returned.
                var isActiveFilterActive = mapEntityFiltersService.IsFilterActive(MapEntityFilter.LoggedVesselsSelected);
                if (isActiveFilterActive)
                {
                    if (!userState.IsLoggedIn)
                        return Enumerable.Empty<IFeature>();

                    // Any null link in ClientProjectUser or OwnVessel leaves the id null and sends
                    // control to the empty result after this block.
                    var clientId = clientProjectService.ClientProjectUser?.ClientId;
                    var projectId = clientProjectService.ClientProjectUser?.ProjectId;
                    var mmsi = ownVesselService.OwnVessel?.MMSI;
                    if (clientId.HasValue && projectId.HasValue && mmsi.HasValue)
                    {
                        try
                        {
                            var fromDate = mapEntityFiltersService.GetUtcFromDateTime();
                            var toDate = mapEntityFiltersService.GetUtcToDateTime();
                            // The date window comes from the filter service in UTC and is combined
                            // with the client id, project id and MMSI.
                            var loggedVessels = localLoggedVesselsRepository.GetEntityList(fromDate, toDate, clientId.Value, projectId.Value, mmsi.Value);
                            // Both projections are lazy. The result lists the shape features
                            // first, then the LoggedVesselFeature for each record in the same
                            // order.
                            var shapeFeatures = loggedVessels.Select(ToShapeFeature);
                            var eventFeatures = loggedVessels.Select(ToFeature);
                            return shapeFeatures.Concat(eventFeatures);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, $"{e.Message}");
                            return Enumerable.Empty<IFeature>();
                        }
                    }

                    return Enumerable.Empty<IFeature>();
                }
                else
                {
                    return Enumerable.Empty<IFeature>();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, $"[LoggedVesselProvider]: {e.Message}");
                return Enumerable.Empty<IFeature>();
            }
          
        }

        private IFeature ToShapeFeature(LoggedVessel lv )
        {
            // Carries only the shape geometry, with no attributes attached.
            return new Mapsui.Nts.GeometryFeature(lv.Shape);
        }

        private IFeature ToFeature(LoggedVessel loggedVessel)
        {
            // Builds an envelope covering both the feature's own extent and every coordinate of
            // the logged shape.
            var feature = new LoggedVesselFeature(loggedVessel);
            var envelope = feature.Extent.ToEnvelope();
            var envelope2 = new Envelope(loggedVessel.Shape.Coordinates);
            envelope.ExpandToInclude(envelope2);
            feature.Extent.Join(envelope.ToMRect());
            return feature;
        }
    }
}
