/*
 * Turns stored communication records into map features for the own vessel, but only while the
 * communications map filter is on and a user is logged in. Client and project come from the
 * current client-project user, the MMSI comes from the own vessel, and the time window comes from
 * the filter service. A failed precondition yields an empty sequence rather than an error, and
 * exceptions are logged and also turned into an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulMapsui.Providers;


public class CommunicationProvider : IProvider
{
  private readonly LocalCommunicationsRepository localCommunicationsRepository;
  private readonly ILogger<LoggedVesselProvider> logger;
  private readonly UserState userState;
  private readonly IClientProjectService clientProjectService;
  private readonly OwnVesselService ownVesselService;
  private readonly MapEntityFiltersService mapEntityFiltersService;

  public string CRS { get; set; } = "EPSG:4326";

  public CommunicationProvider(
    LocalCommunicationsRepository localCommunicationsRepository,
    ILogger<LoggedVesselProvider> logger,
    UserState userState,
    IClientProjectService clientProjectService,
    OwnVesselService ownVesselService,
    MapEntityFiltersService mapEntityFiltersService
    )
  {
    this.localCommunicationsRepository = localCommunicationsRepository;
    this.logger = logger;
    this.userState = userState;
    this.clientProjectService = clientProjectService;
    this.ownVesselService = ownVesselService;
    this.mapEntityFiltersService = mapEntityFiltersService;
  }

  /// <summary>
  /// Recomputes the features and joins their extents, giving null when nothing passes the filter
  /// and login checks.
  /// </summary>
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
      // With the filter off the layer shows nothing, whatever the login state.
      if (mapEntityFiltersService.IsFilterActive(MapEntityFilter.CommunicationsSelected))
      {
        if (!userState.IsLoggedIn)
        {
          return Enumerable.Empty<IFeature>();
        }

        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var mmsi = ownVesselService.OwnVessel?.MMSI;
        // The repository query needs all three identifiers, so missing any one of them gives an
        // empty result, for example when there is no own vessel yet.
        if (clientId.HasValue && projectId.HasValue && mmsi.HasValue)
        {
          try
          {
            // Both bounds come from the filter service and go unchanged into the repository query
            // together with the three identifiers.
            var from = mapEntityFiltersService.GetUtcFromDateTime();
            var to = mapEntityFiltersService.GetUtcToDateTime();
            return localCommunicationsRepository.GetEntityList(from, to, clientId.Value, projectId.Value, mmsi.Value).Select(ToFeature);
          }
          catch (Exception e)
          {
            logger.LogError(e, e.Message);
            return Enumerable.Empty<IFeature>();
          }
        }
        return Enumerable.Empty<IFeature>();
      }
      return Enumerable.Empty<IFeature>();
    }
    catch (Exception ex)
    {
      logger.LogError(ex, $"[CommunicationProvider]: {ex.Message}");
      return Enumerable.Empty<IFeature>();
    }
  }

  /// <summary>
  /// Each record is wrapped one to one in a CommunicationFeature.
  /// </summary>
  private IFeature ToFeature(Communication communication)
  {
    return new CommunicationFeature(communication);
  }
}
