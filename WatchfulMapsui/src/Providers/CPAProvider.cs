/*
 * Supplies Mapsui with closest-point-of-approach geometry for each tracked vessel in the shared
 * StaticState.Vessels table whose CPA is marked valid. Each such vessel yields a multipoint
 * feature tagged "CPAPoint". Once the own vessel is known, it also yields a line feature tagged
 * "CPALine" built against that vessel. GetFeaturesAsync and GetExtent both rebuild the whole set
 * on every call, and the fetch area is not used.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Nts.Extensions;
using Mapsui.Providers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WatchfulCore;
using WatchfulCore.Services;
using WatchfulMapsui.Extensions;
using WatchfulModels;

namespace WatchfulMapsui.Providers;

public class CPAProvider : IProvider
{
  private readonly OwnVesselService ownVesselService;
  private readonly ILogger logger;

  public CPAProvider(
    OwnVesselService ownVesselService,
    ILogger<CPAProvider> logger)
  {
    this.ownVesselService = ownVesselService;
    this.logger = logger;
    CRS = "EPSG:4326";
  }

  public string? CRS { get; set; }

  /// <summary>
  /// Grows a rectangle by joining each feature's extent in turn, and returns null when no vessel
  /// has a valid CPA.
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
      var ownVessel = ownVesselService.OwnVessel;

      var lineStringFeaturesCPA = Enumerable.Empty<IFeature>();
      // Lines are built against the own vessel, so without one only point features are returned.
      if(ownVessel is not null)
      {
        lineStringFeaturesCPA = StaticState.Vessels.Values.Where(v => v.VesselCPA.Valid).Select((v) =>
        {
          return ToCPALineStringFeature(v, ownVessel);
        });
      }

      var pointFeaturesCPA = StaticState.Vessels.Values.Where(v => v.VesselCPA.Valid).Select((v) =>
      {
        return ToCPAPointsFeature(v);
      });

      // Point features come first, then lines. Both queries are deferred and read the vessel table
      // only when the caller enumerates them.
      return pointFeaturesCPA.Concat(lineStringFeaturesCPA);
    }
    catch (Exception ex)
    {
      logger.LogError(ex, $"[CPAProvider]: {ex.Message}");
      return Enumerable.Empty<IFeature>();
    }
  }

  private IFeature ToCPAPointsFeature(Vessel vessel)
  {
    var polygon = vessel.VesselCPA.ToMultiPoint();
    var cf = new GeometryFeature(polygon);
    cf["type"] = "CPAPoint";
    return cf;
  }

  private IFeature ToCPALineStringFeature(Vessel vessel, OwnVessel ownVessel)
  {
    var polygon = vessel.ToCPALineString(ownVessel);
    var cf = new GeometryFeature(polygon);
    cf["type"] = "CPALine";
    return cf;
  }
}
