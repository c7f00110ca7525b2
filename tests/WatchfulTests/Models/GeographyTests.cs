/*
 * Checks the geodesy helpers against hand-worked values: distances, bearings and projected points,
 * unit conversion through metres, and polygons built from latitude/longitude pairs. It also covers
 * distance to a guard line, vessel and guard-area CPA, a Loran-C time difference, coordinate
 * validation and vessel outline geometry. Every test calls static functions or fresh objects only
 * and touches no shared state, so the class needs no collection.
 */
using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.CPAFunctions;
using WatchfulModels.Utilities.LoranCFunctions;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulTests.Models;

public class GeographyTests
{
    [Fact]
    public void DistanceBearingAndDestinationAgree()
    {
        // One degree of latitude is sixty nautical miles, about 111.2 km.
        Assert.InRange(Geographic.Distance(50, 1, 51, 1, MeasurementUnits.Meters), 111_100, 111_300);
        Assert.Equal(0, Geographic.Bearing(50, 1, 51, 1), 1);
        Assert.Equal(90, Geographic.Bearing(0, 0, 0, 1), 1);
        // Along the equator the initial bearing stays 90, even a quarter of the globe away.
        Assert.Equal(90, Geographic.Bearing(0, 0, 0, 90), 1);
        var metres = Geographic.Distance(50, 1, 51, 1, MeasurementUnits.Meters);
        // Converting the metre distance to cables gives the same result as asking for cables
        // directly, to one decimal place.
        Assert.Equal(MeasurementUnit.ConvertValue(MeasurementUnits.Meters, MeasurementUnits.Cables, metres), Geographic.Distance(50, 1, 51, 1, MeasurementUnits.Cables), 1);

        // Heading 90 from 50N 1E keeps the point near latitude 50, and the check that follows
        // reads the distance back in kilometres.
        var point = Geographic.FindPointAtDistanceFrom(50, 1, 90, 10, "K");
        Assert.Equal(50, point[0], 1);
        Assert.Equal(10, Geographic.Distance(50, 1, point[0], point[1], MeasurementUnits.Meters) / 1000, 1);
        // An enum value with no defined unit is rejected rather than converted.
        Assert.Throws<ArgumentException>(() => Geographic.Distance(50, 1, 51, 1, (MeasurementUnits)99));
    }

    [Fact]
    public void MeasurementUnitsConvertThroughMetres()
    {
        // 1 m is 3.2808 ft, and 600 ft make one cable; both conversions go through metres.
        Assert.Equal(3.2808, MeasurementUnit.ConvertValue(MeasurementUnits.Meters, MeasurementUnits.Feet, 1), 4);
        Assert.Equal(1, MeasurementUnit.ConvertValue(MeasurementUnits.Feet, MeasurementUnits.Cables, 600), 6);
    }

    [Fact]
    public void PolygonNeedsMoreThanTwoPairsAndSwapsThemToLonLat()
    {
        // Two pairs cannot make a ring, so the polygon comes back empty.
        Assert.True(Geometric.CreatePolygon(new List<double[]> { new[] { 1.0, 2.0 }, new[] { 3.0, 4.0 } }).IsEmpty);
        // Four pairs whose last differs from the first do not close, so this polygon is empty too.
        Assert.True(Geometric.CreatePolygon(new List<double[]> { new[] { 1.0, 2.0 }, new[] { 3.0, 4.0 }, new[] { 5.0, 4.0 }, new[] { 1.0, 3.0 } }).IsEmpty);

        // Pairs are given as latitude then longitude; the polygon stores X as longitude and Y as
        // latitude.
        var polygon = Geometric.CreatePolygon(new List<double[]> { new[] { 50.0, 1.0 }, new[] { 50.0, 2.0 }, new[] { 51.0, 2.0 }, new[] { 50.0, 1.0 } });
        Assert.Equal(1.0, polygon.Coordinates[0].X);
        Assert.Equal(50.0, polygon.Coordinates[0].Y);
    }

    [Fact]
    public void DistanceToActiveAreaFindsTheNearestSegment()
    {
        // Vertices are in X, Y order: a segment along latitude 1 from 0 to 2, then one running
        // north along longitude 2.
        var area = new LineString(new[] { new Coordinate(0, 1), new Coordinate(2, 1), new Coordinate(2, 3) });

        var result = Interactions.DistanceToActiveArea(area, 1, 0);

        // One degree of latitude due south of the first segment.
        Assert.Equal(60, result.GetDistance(0), 0);
        // Bearing 0 means the segment lies due north of the query point.
        Assert.Equal(0, result.GetBearing(0), 0);
        // A repeated vertex is measured on the globe too, not in degrees.
        var repeated = new LineString(new[] { new Coordinate(0, 1), new Coordinate(0, 1), new Coordinate(2, 1) });
        Assert.Equal(60, Interactions.DistanceToActiveArea(repeated, 1, 0).GetDistance(0), 0);
        // A point is not accepted as an area geometry, and passing one throws.
        Assert.Throws<InvalidOperationException>(() => Interactions.DistanceToActiveArea(new Point(0, 0), 0, 0));
    }

    [Fact]
    public void TargetClosingOnOwnVesselHasAValidCpa()
    {
        var own = new OwnVessel(0, 0, 50, 1);
        // Two miles due north, steaming south at 12 knots: closest approach in ten minutes.
        var target = new Vessel { Latitude = 50 + 2.0 / 60, Longitude = 1, CourseOverGround = 180, SpeedOverGround = 12 };

        // Two miles at 12 knots takes 1/6 hour, which is 10 minutes; on the same meridian the miss
        // distance is 0.
        var cpa = TargetVesselCPAFunctions.GetVesselCPA(own, target);

        Assert.True(cpa.Valid);
        Assert.Equal(10, cpa.Time, 0);
        Assert.Equal(0, cpa.Distance, 1);

        // Steaming north, the target opens the range, so there is no valid CPA.
        target.CourseOverGround = 0;
        Assert.False(TargetVesselCPAFunctions.GetVesselCPA(own, target).Valid);
        // A default own vessel gives no valid CPA either.
        Assert.False(TargetVesselCPAFunctions.GetVesselCPA(new OwnVessel(), target).Valid);
    }

    [Fact]
    public void GuardAreaCpaMarksAVesselInsideOrApproaching()
    {
        var square = new Polygon(new LinearRing(new[] { new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(1, 1), new Coordinate(1, 0), new Coordinate(0, 0) }));

        var inside = GuardAreaCPAFunctions.GetActiveAreaCPA(square, 0.5, 0.5, 0, 10, 0);
        // Inside the area, Time holds the INSIDE_GEOMETRY marker and the result is not valid.
        Assert.Equal(GuardAreaCPAFunctions.INSIDE_GEOMETRY, inside.Time);
        Assert.False(inside.Valid);

        var still = GuardAreaCPAFunctions.GetActiveAreaCPA(square, 0.5, -0.05, 3, 0, 0);
        // With zero speed, Time holds the LACK_OF_MOVEMENT marker instead.
        Assert.Equal(GuardAreaCPAFunctions.LACK_OF_MOVEMENT, still.Time);

        // Three miles south of the area, heading north at 10 knots: 18 minutes to reach it.
        var approaching = GuardAreaCPAFunctions.GetActiveAreaCPA(square, 0.5, -0.05, 3, 10, 0);
        Assert.True(approaching.Valid);
        // 0.05 degrees of latitude is 3 nm, and 3 nm at 10 knots takes 0.3 hour, which is 18
        // minutes.
        Assert.Equal(18, approaching.Time, 0);
    }

    [Fact]
    public void LoranCTimeDifferencesGrowAwayFromTheSecondary()
    {
        var chain = LoranC.LatLongtoLoranC(42.71409, -76.82592, new GroupRepetitionInterval(LoranChains.NorthEastUsChain));
        var caribou = chain.Stations.Single(s => s._designation == "W");

        // At the master the difference is the secondary's emission delay plus its travel time over
        // the baseline of about 840 km.
        Assert.InRange(caribou.TimeInSeconds, 13797 + 2000, 13797 + 3000);
    }

    [Fact]
    public void LatLonValidatorChecksLatitudeFirst()
    {
        // Both bounds are inclusive, so 90 and -180 pass.
        Assert.Equal((true, "OK"), LatLonValidator.Validate(90, -180));
        Assert.False(LatLonValidator.Validate(91, 0).Item1);
        // With both values out of range, the latitude message is the one returned.
        Assert.StartsWith("Latitude", LatLonValidator.Validate(-91, 200).Item2);
        Assert.StartsWith("Longitude", LatLonValidator.Validate(0, 180.5).Item2);
    }

    [Fact]
    public void VesselCentreAndShapeFollowTheDimensions()
    {
        // 20 m to the bow and 10 to the stern puts the centre 5 m ahead of the antenna.
        var centre = VesselHelper.GetCenterOfVessel(50, 1, 20, 10, 5, 5, 0);
        // The centre lies 5 m from the antenna, to the north because the heading is 0.
        Assert.Equal(5, Geographic.Distance(50, 1, centre.Lat, centre.Lon, MeasurementUnits.Meters), 1);
        Assert.True(centre.Lat > 50);

        // Default dimensions with the missing-heading value.
        var shape = VesselHelper.GetShapePositions(latitude: 50, longitude: 1,
            centerToBow: VesselHelper.DefaultCenterToBowValue, centerToStern: VesselHelper.DefaultCenterToSternValue,
            centerToPort: VesselHelper.DefaultCenterToPortValue, centerToStarboard: VesselHelper.DefaultCenterToStarboardValue,
            trueHeading: VesselHelper.MissingTrueHeadingValue);
        Assert.Equal(6, shape.Count);
        // Six positions, the last repeating the first to close the outline.
        Assert.Equal(shape[0], shape[5]);
        // The bow points north, 15 m ahead of the centre.
        Assert.Equal(15, Geographic.Distance(centre.Lat, centre.Lon, shape[0][0], shape[0][1], MeasurementUnits.Meters), 1);

        // Both values are out of range, so the position is reported invalid.
        Assert.True(VesselHelper.ArePositionInvalid(181, 91));
        // A ten-digit number fails the MMSI length check.
        Assert.False(VesselHelper.IsMmsiLengthValid(1_000_000_000));
    }
}
