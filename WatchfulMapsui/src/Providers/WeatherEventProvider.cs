/*
 * Loads weather events from the local repository and wraps each in a WeatherEventFeature. Results
 * appear only when the weather event filter is active and a user is logged in. A client id, a
 * project id and the own vessel's MMSI must also all be known. MapEntityFiltersService supplies
 * both the on/off filter and the UTC date window for the query. GetExtent and GetFeaturesAsync
 * each run the full check and query again, and the fetch info is ignored. Every failure or missing
 * prerequisite yields an empty sequence rather than null or an exception.
 */
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulMapsui.Providers
{
    public class WeatherEventProvider : IProvider
    {
        /// <summary>
        /// Local database access for weather events. It is queried on every fetch and every extent
        /// request.
        /// </summary>
        readonly LocalWeatherEventsRepository localWeatherEventRepository;
        readonly UserState userState;
        readonly IClientProjectService clientProjectService;
        readonly OwnVesselService ownVesselService;
        private readonly ILogger<WeatherEventProvider> logger;
        /// <summary>
        /// Provides the filter toggle and the start and end of the queried time range.
        /// </summary>
        readonly MapEntityFiltersService mapEntityFiltersService;
        public string CRS { get; set; } = "EPSG:4326";

        public WeatherEventProvider(
            LocalWeatherEventsRepository localWeatherEventRepository,
            UserState userState,
            IClientProjectService clientProjectService,
            OwnVesselService ownVesselService,
            ILogger<WeatherEventProvider> logger,
            MapEntityFiltersService mapEntityFiltersService)
        {
            this.localWeatherEventRepository = localWeatherEventRepository;
            this.userState = userState;
            this.clientProjectService = clientProjectService;
            this.ownVesselService = ownVesselService;
            this.logger = logger;
            this.mapEntityFiltersService = mapEntityFiltersService;
        }

        public MRect GetExtent()
        {
            // Null until the first feature. Any early exit in GetAllFeatures makes this return
            // null.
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

        IEnumerable<IFeature> GetAllFeatures()
        {
            try
            {
                // The filter check runs first, so no user or project state is read while weather
                // events are switched off.
                if(!mapEntityFiltersService.IsFilterActive(MapEntityFilter.WeatherEventSelected))
                    return Enumerable.Empty<IFeature>();

                if (!userState.IsLoggedIn)
                {
                    return Enumerable.Empty<IFeature>();
                }

                // The null-conditional chain leaves these null when there is no project user or no
                // own vessel. All three must have values before querying.
                var clientId = clientProjectService.ClientProjectUser?.ClientId;
                var projectId = clientProjectService.ClientProjectUser?.ProjectId;
                var mmsi = ownVesselService.OwnVessel?.MMSI;

                // Example: logged in with client and project ids but no own vessel gives a null
                // MMSI, so the empty sequence below is returned.
                if (clientId.HasValue && projectId.HasValue && mmsi.HasValue)
                {
                    try
                    {
                        // The window is read fresh on each call, so changing the filter dates
                        // takes effect on the next fetch.
                        var startDate = mapEntityFiltersService.GetUtcFromDateTime();
                        var endDate = mapEntityFiltersService.GetUtcToDateTime();

                        // The mapping to features is deferred and runs when the caller enumerates
                        // the result.
                        return localWeatherEventRepository
                            .GetEntityList(startDate, endDate, clientId.Value, projectId.Value, mmsi.Value, false)
                            .Select(ToFeature);
                    }
                    catch (Exception ex)
                    {
                        // This inner handler covers the date lookup and repository call. Its log
                        // message has no provider prefix.
                        logger.LogError(ex, ex.Message);
                        return Enumerable.Empty<IFeature>();
                    }
                }
                return Enumerable.Empty<IFeature>();
            }
            catch (Exception ex)
            {
                // The outer handler catches errors from the filter, login and id lookups.
                logger.LogError(ex, $"[{nameof(WeatherEventProvider)}]: {ex.Message}");
                return Enumerable.Empty<IFeature>();
            }
        }

        IFeature ToFeature(WeatherEvent w)
        {
            return new WeatherEventFeature(w);
        }
    }
}
