/*
 * Turns the vessels held in StaticState into map features, keeping only entries whose isValid flag
 * is set. When no user is logged in, every valid vessel is shown. When a user is logged in, the
 * own vessel from OwnVesselService is added separately, and vessels flagged as the own vessel are
 * dropped from the shared list. The set is rebuilt on each fetch and extent request, and the fetch
 * info is ignored.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulCore;
using WatchfulMapsui.Features;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using WatchfulModels;

namespace WatchfulMapsui.Providers
{
    public class VesselProvider : IProvider
    {
        readonly UserState userState;
        readonly OwnVesselService ownVesselService;
        readonly ILogger<VesselProvider> logger;
        public string CRS { get; set; } = "EPSG:4326";

        public VesselProvider(UserState userState, OwnVesselService ownVesselService, ILogger<VesselProvider> logger)
        {
            this.userState = userState;
            this.ownVesselService = ownVesselService;
            this.logger = logger;
        }

        public MRect GetExtent()
        {
            // Null until the first feature, so no vessels means a null extent.
            MRect? extent = null;
            foreach (var feature in GetAllFeatures())
            {
                if (extent is null)
                {
                    extent = feature.Extent;
                }
                else
                {
                    extent = extent.Join(feature.Extent);
                }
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
                // Deferred query over the dictionary. It is evaluated when selected below, or when
                // the caller enumerates on the logged-out path.
                var vessels = StaticState.Vessels.Values.Where(v => v.isValid);
                var ownVessel = ownVesselService.OwnVessel;
                
                if (!userState.IsLoggedIn)
                {
                    // Logged out, the own-vessel logic is skipped, so a valid vessel flagged as
                    // the own vessel is still shown.
                    return vessels.Select(ToFeature);
                }
                
                var features = new List<IFeature>();
                
                // The service's own vessel is added only while its datastream check flag is false.
                // Example: logged in, flag false, and 3 valid vessels of which 1 is flagged own
                // gives 1 + 2 = 3 features.
                if (!ownVesselService.IsOwnVesselDatastreamChecked && ownVessel is not null)
                {
                    features.Add(ToFeature(ownVessel));
                }

                // Excludes vessels flagged as the own vessel, whether or not the service's copy
                // was added above.
                features.AddRange(vessels.Where(v => !v.IsOwnVessel).Select(ToFeature));
                
                return features;
            }
            catch (Exception ex)
            {
                // Logs and yields an empty list so a failure shows as no vessels.
                logger.LogError(ex, $"[{nameof(VesselProvider)}]: {ex.Message}");
                return new List<IFeature>();
            }
        }

        IFeature ToFeature(Vessel vessel)
        {
            return new VesselFeature(vessel);
        }
    }
}
