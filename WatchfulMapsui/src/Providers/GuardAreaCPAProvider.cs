/*
 * Produces guard-area CPA geometry for each tracked vessel whose GuardAreaCPA is valid, reading
 * StaticState.Vessels on every call. Each such vessel gives a "CPAPoint" multipoint and a
 * "CPALine" line, and no own vessel is required. Both features carry the source vessel under
 * "vessel".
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
using WatchfulMapsui.Extensions;
using WatchfulModels;

namespace WatchfulMapsui.Providers;

public class GuardAreaCPAProvider : IProvider
{
  private readonly ILogger logger;

  public GuardAreaCPAProvider(
    ILogger<GuardAreaCPAProvider> logger)
  {
    this.logger = logger;
    CRS = "EPSG:4326";
  }

  public string? CRS { get; set; }

  /// <summary>
  /// Returns null when no vessel has a valid guard-area CPA, and otherwise the union of all the
  /// feature extents.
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
      var lineStringFeaturesCPA = StaticState.Vessels.Values.Where(v => v.GuardAreaCPA.Valid).Select((v) =>
        {
          return ToCPALineStringFeature(v);
        });

      var pointFeaturesCPA = StaticState.Vessels.Values.Where(v => v.GuardAreaCPA.Valid).Select((v) =>
      {
        return ToCPAPointsFeature(v);
      });

      // Points are listed before lines, and the queries are deferred until the caller enumerates
      // them.
      return pointFeaturesCPA.Concat(lineStringFeaturesCPA);
    }
    catch (Exception ex)
    {
      logger.LogError(ex, $"[GuardAreaCPAProvider]: {ex.Message}");
      return new List<IFeature>();
    }
  }

  private IFeature ToCPAPointsFeature(Vessel vessel)
  {
    var polygon = vessel.GuardAreaCPA.ToMultiPoint();
    var cf = new GeometryFeature(polygon);
    cf["type"] = "CPAPoint";
    // Keeps the vessel on the feature so it can be read back from the map feature.
    cf["vessel"] = vessel;
    return cf;
  }

  private IFeature ToCPALineStringFeature(Vessel vessel)
  {
    var polygon = vessel.ToGuardAreaCPALineString();
    var cf = new GeometryFeature(polygon);
    cf["type"] = "CPALine";
    cf["vessel"] = vessel;
    return cf;
  }
}
