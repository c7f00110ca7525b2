/*
 * Loads wildlife records from the local repository and wraps each in a WildlifeFeature. Results
 * appear only when the wildlife filter is active, a user is logged in, and both client and project
 * ids are known. Unlike weather events, no vessel MMSI is needed. MapEntityFiltersService gives
 * the on/off filter and the UTC date window. Every fetch and extent request repeats the checks and
 * the query, ignoring the fetch info, and any failure returns an empty sequence.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Wildlife;

namespace WatchfulMapsui.Providers
{
    public class WildlifeProvider : IProvider
    {
        /// <summary>
        /// Local database access for wildlife. It is hit on every fetch and every extent request.
        /// </summary>
        readonly LocalWildlifeRepository localWildlifeRepository;
        readonly UserState userState;
        readonly IClientProjectService clientProjectService;
        private readonly ILogger<WildlifeProvider> logger;
        /// <summary>
        /// Source of the wildlife toggle and the date range used in the query.
        /// </summary>
        readonly MapEntityFiltersService mapEntityFiltersService;
        public string CRS { get; set; } = "EPSG:4326";

        public WildlifeProvider(
            LocalWildlifeRepository localWildlifeRepository,
            UserState userState,
            IClientProjectService clientProjectService,
            ILogger<WildlifeProvider> logger,
            MapEntityFiltersService mapEntityFiltersService)
        {
            this.localWildlifeRepository = localWildlifeRepository;
            this.userState = userState;
            this.clientProjectService = clientProjectService;
            this.logger = logger;
            this.mapEntityFiltersService = mapEntityFiltersService;
        }

        public MRect GetExtent()
        {
            // Null until the first feature, so an inactive filter or a logged-out user gives a
            // null extent.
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
                // Checked before anything else, so nothing else is read while wildlife is switched
                // off.
                if(!mapEntityFiltersService.IsFilterActive(MapEntityFilter.WildlifeSelected))
                    return Enumerable.Empty<IFeature>();

                if (!userState.IsLoggedIn)
                {
                    return Enumerable.Empty<IFeature>();
                }

                // Both are null when there is no project user, and then the empty sequence below
                // is returned.
                var clientId = clientProjectService.ClientProjectUser?.ClientId;
                var projectId = clientProjectService.ClientProjectUser?.ProjectId;

                // Example: client id set but project id null skips the query and returns empty.
                if (clientId.HasValue && projectId.HasValue)
                {
                    try
                    {
                        // Read on each call so a changed date window applies on the next fetch.
                        var startDate = mapEntityFiltersService.GetUtcFromDateTime();
                        var endDate = mapEntityFiltersService.GetUtcToDateTime();

                        // ToFeature runs lazily as the caller enumerates, outside these handlers.
                        return localWildlifeRepository
                            .GetEntityList(startDate, endDate, clientId.Value, projectId.Value, false)
                            .Select(ToFeature);
                    }
                    catch (Exception ex)
                    {
                        // Handles failures of the date lookup or repository call. The message is
                        // logged without the provider prefix.
                        logger.LogError(ex, ex.Message);
                        return Enumerable.Empty<IFeature>();
                    }
                }
                return Enumerable.Empty<IFeature>();
            }
            catch (Exception ex)
            {
                // Catches errors from the filter, login and id checks.
                logger.LogError(ex, $"[{nameof(WildlifeProvider)}]: {ex.Message}");
                return Enumerable.Empty<IFeature>();
            }
        }

        IFeature ToFeature(Wildlife w)
        {
            return new WildlifeFeature(w);
        }
    }
}
