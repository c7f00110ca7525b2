/*
 * Supplies health, safety and environment events as map features, read from the local repository
 * for the signed-in client, project and own vessel. GetAllFeatures goes through a chain of gates:
 * the HSE filter must be on in MapEntityFiltersService, the user must be logged in, and the client
 * id, project id and own vessel MMSI must all be known. Failing any gate returns no features. The
 * filter service also supplies the UTC date window for the query. GetExtent and GetFeaturesAsync
 * both call GetAllFeatures, so each of them queries the repository again.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using WatchfulModels.Enums;
using WatchfulModels;
using System;

namespace WatchfulMapsui.Providers
{
    public class HealthSafetyEnvironmentEventProvider : IProvider
    {
        public string CRS { get; set; } = "EPSG:4326";
        private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;
        private readonly UserState userState;
        private readonly IClientProjectService clientProjectService;
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<HealthSafetyEnvironmentEventProvider> logger;
        private readonly MapEntityFiltersService mapEntityFiltersService;

        public HealthSafetyEnvironmentEventProvider(LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository, UserState userState, IClientProjectService clientProjectService, OwnVesselService ownVesselService, ILogger<HealthSafetyEnvironmentEventProvider> logger, MapEntityFiltersService mapEntityFiltersService)
        {
            this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
            this.userState = userState;
            this.clientProjectService = clientProjectService;
            this.ownVesselService = ownVesselService;
            this.logger = logger;
            this.mapEntityFiltersService = mapEntityFiltersService;
        }

        public MRect? GetExtent()
        {
            // Null when no events pass the gates; otherwise the union of every feature's extent.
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
                // This check comes first, so with the filter off the repository is never queried,
                // even for a logged-in user.
                var isActiveFilterActive = mapEntityFiltersService.IsFilterActive(MapEntityFilter.HealthSafetyEnvironmentEventSelected);
                if (isActiveFilterActive)
                {
                    if (!userState.IsLoggedIn)
                        return Enumerable.Empty<IFeature>();

                    // These are null-conditional reads. A missing ClientProjectUser or own vessel
                    // leaves the value null, and the query is then skipped.
                    var clientId = clientProjectService.ClientProjectUser?.ClientId;
                    var projectId = clientProjectService.ClientProjectUser?.ProjectId;
                    var mmsi = ownVesselService.OwnVessel?.MMSI;
                    if (clientId.HasValue && projectId.HasValue && mmsi.HasValue)
                    {
                        try
                        {
                            // Both bounds come from the filter service in UTC. Together with the
                            // three ids, they narrow the repository query.
                            var fromDate = mapEntityFiltersService.GetUtcFromDateTime();
                            var toDate = mapEntityFiltersService.GetUtcToDateTime();
                           var hseEvents= localHealthSafetyEnvironmentEventRepository. GetEntityList(fromDate, toDate, clientId.Value,
                               projectId.Value, mmsi.Value);
                            // The mapping is lazy, and each event is wrapped in a
                            // HealthSafetyEnvironmentEventFeature.
                            return hseEvents.Select(ToFeature);
                        }
                        catch (Exception e)
                        {
                            // This inner handler covers the date and query calls and logs without
                            // the provider prefix. The outer handler below catches failures in the
                            // filter and login checks.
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
                logger.LogError(e,$"[HealthSafetyEnvironmentEventProvider]: {e.Message}");
                return Enumerable.Empty<IFeature>();
            }
        }

        private IFeature ToFeature(HealthSafetyEnvironmentEvent hseEvent)
        {
            return new HealthSafetyEnvironmentEventFeature(hseEvent);
        }
    }
}
