/*
 * Shows the current project's fishing gear records as map features while the fishing-gear filter
 * is on and a user is logged in. The date window is fixed rather than taken from the filter
 * service. It runs from midnight UTC a hundred days back to the last second of today in UTC.
 * Failures are logged and produce an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulMapsui.Providers;


public class FishingGearProvider : IProvider
{
  private readonly UserState userState;
  private readonly IClientProjectService clientProjectService;
  private readonly LocalFishingGearRepository localFishingGearRepository;
  private readonly ILogger<FishingGearProvider> logger;
  private readonly MapEntityFiltersService mapEntityFiltersService;
  /// <summary>
  /// Negative so that AddDays steps backward in time.
  /// </summary>
  private const int daysLookedBack = -100;

  public string CRS { get; set; } = "EPSG:4326";

  public FishingGearProvider(
    UserState userState,
    IClientProjectService clientProjectService,
    LocalFishingGearRepository localFishingGearRepository,
    ILogger<FishingGearProvider> logger,
    MapEntityFiltersService mapEntityFiltersService)
  {
    this.userState = userState;
    this.clientProjectService = clientProjectService;
    this.localFishingGearRepository = localFishingGearRepository;
    this.logger = logger;
    this.mapEntityFiltersService = mapEntityFiltersService;
  }

  public MRect? GetExtent()
  {
    MRect? extent = null;

    foreach (var feature in GetAllFeatures())
    {
      if (extent is null)
        extent = feature.Extent;
      else
        extent = extent.Join(feature.Extent);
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
      // With the filter off nothing is shown, even to a logged-in user.
      if (mapEntityFiltersService.IsFilterActive(MapEntityFilter.FishingGearSelected))
      {
        if (!userState.IsLoggedIn)
        {
          return Enumerable.Empty<IFeature>();
        }

        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;

        // Only the project id reaches the query, but a missing client id also yields no features.
        if (clientId.HasValue && projectId.HasValue)
        {
          try
          {
            var to = DateTime.UtcNow;

            // Truncates to the date and rebuilds it at 00:00 UTC. Run at 14:30 UTC, this gives
            // midnight of the calendar day 100 days before today.
            var from = DateOnly.FromDateTime(to.AddDays(daysLookedBack)).ToDateTime(new TimeOnly(0), DateTimeKind.Utc);

            // Starts from today's date at 00:00 UTC and is then advanced to 23:59:59, so records
            // from the whole current day fall inside the range.
            var toDate = DateOnly.FromDateTime(DateTime.UtcNow).ToDateTime(new TimeOnly(0), DateTimeKind.Utc);
            toDate = toDate.AddHours(23);
            toDate = toDate.AddMinutes(59);
            toDate = toDate.AddSeconds(59);

            // The repository is queried by project only, and each record becomes one
            // FishingGearFeature.
            return localFishingGearRepository.GetEntityList(from, toDate, projectId.Value).Select(ToFeature);
          }
          catch (Exception ee)
          {
            logger.LogError(ee, ee.Message);
            return Enumerable.Empty<IFeature>();
          }
        }

        return Enumerable.Empty<IFeature>();
      }
      return Enumerable.Empty<IFeature>();
    }
    catch (Exception ex)
    {
      logger.LogError(ex, $"[FishingGearProvider]: {ex.Message}");
      return Enumerable.Empty<IFeature>();
    }
  }

  /// <returns>In CRS coordinates </returns>
  private IFeature ToFeature(FishingGear fishingGear)
  {
    return new FishingGearFeature(fishingGear);
  }
}
