/*
 * Draws a short course-over-ground line, sized by speed, for each valid tracked vessel and for the
 * own vessel. The vessel list is copied from StaticState.Vessels and the own vessel is appended.
 * Each entry is then mapped to a two-point line feature that also carries the vessel itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Nts;
using Mapsui.Nts.Extensions;
using Mapsui.Providers;
using NetTopologySuite.Geometries;
using WatchfulCore;
using WatchfulCore.Services;
using WatchfulMapsui.Features;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulMapsui.Providers;


public class CourseOverGroundProvider : IProvider
{
  private readonly OwnVesselService ownVesselService;
  private readonly ILogger<CourseOverGroundProvider> logger;

  public CourseOverGroundProvider(
    OwnVesselService ownVesselService,
    ILogger<CourseOverGroundProvider> logger
    )
  {
    this.ownVesselService = ownVesselService;
    this.logger = logger;

    CRS = "EPSG:4326";
  }
  public string? CRS { get; set; }


  /// <returns>In CRS coordinates </returns>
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

  /// <returns>In CRS coordinates </returns>
  private IEnumerable<IFeature> GetAllFeatures()
  {
    try
    {
      // ToList snapshots the valid vessels so the own vessel can be appended, and the own vessel
      // is added without the isValid check.
      var vessels = StaticState.Vessels.Values.Where(v => v.isValid).ToList();
      var ownvessel = ownVesselService.OwnVessel;
      if (ownvessel is not null) vessels.Add(ownvessel);
      // The mapping to features is deferred and runs when the caller enumerates the result.
      return vessels.Select(ToCourseFeature);
    }
    catch (Exception ex)
    {
      logger.LogError(ex, $"[CourseOverGroundProvider]: {ex.Message}");
      return new List<IFeature>();
    }
  }

  private IFeature ToCourseFeature(Vessel vessel)
  {
    var cf = new GeometryFeature(CreateCourseOverGroundLine(vessel));
    cf["course"] = vessel;
    cf["polygon"] = false;
    return cf;
  }

  private static LineString CreateCourseOverGroundLine(Vessel vessel)
  {
    var first_coordinate = new MPoint(vessel.Longitude, vessel.Latitude).ToCoordinate();
    // Line length scales with speed: a speed over ground of 12 gives a distance of 1.2 in the unit
    // selected by "K" below. A stopped vessel gives a zero-length line.
    var distance = vessel.SpeedOverGround * 0.1;
    var end_coordinate = Geographic.FindPointAtDistanceFrom(vessel.Latitude, vessel.Longitude, vessel.CourseOverGround, distance, "K");
    // The result is read as latitude at index 0 and longitude at index 1, and these are swapped
    // into x = longitude and y = latitude to match the start point.
    var second_coordinate = new MPoint(end_coordinate[1], end_coordinate[0]).ToCoordinate();
    return new LineString(new[] {
                        first_coordinate,
                        second_coordinate
                    });
  }

}
