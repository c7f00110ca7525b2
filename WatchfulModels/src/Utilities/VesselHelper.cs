namespace WatchfulModels.Utilities;

public static class VesselHelper
{
    /// <summary>
    /// The dimensions a vessel gets when none were reported: a 30 by 10 metre outline.
    /// </summary>
    public const uint DefaultCenterToBowValue = 20;
    public const uint DefaultCenterToSternValue = 10;
    public const uint DefaultCenterToPortValue = 5;
    public const uint DefaultCenterToStarboardValue = 5;
    /// <summary>
    /// The AIS value for "no heading".
    /// </summary>
    public const uint MissingTrueHeadingValue = 511;

    public record struct Position(double Lat, double Lon);

    /// <summary>
    /// A number in the MMSI range for a target that sends none (a visual or ARPA target).
    /// </summary>
    public static uint GenerateMMSI() => (uint)Random.Shared.Next(100_000_000, 1_000_000_000);

    /// <summary>
    /// AIS sends 181 and 91 for "not available", which fall outside the ranges.
    /// </summary>
    public static bool ArePositionInvalid(double longitude, double latitude) =>
        double.IsNaN(longitude) || double.IsNaN(latitude) || Math.Abs(longitude) > 180 || Math.Abs(latitude) > 90;

    /// <summary>
    /// An MMSI has at most nine digits; base stations' leading zeros make them shorter.
    /// </summary>
    public static bool IsMmsiLengthValid(uint mmsi) => mmsi > 0 && mmsi <= 999_999_999;

    /// <summary>
    /// The reported position is the antenna, toBow metres behind the bow and toPort metres from the
    /// port side; the centre lies half the differences ahead and to starboard of it.
    /// </summary>
    public static Position GetCenterOfVessel(double lat, double lon, uint toBow, uint toStern, uint toPort, uint toStarboard, uint heading)
    {
        var ahead = ((double)toBow - toStern) / 2;
        var starboard = ((double)toStarboard - toPort) / 2;

        var point = Geographic.FindPointAtDistanceFrom(lat, lon, heading, ahead * 0.001, "K");
        point = Geographic.FindPointAtDistanceFrom(point[0], point[1], heading + 90, starboard * 0.001, "K");

        return new Position(point[0], point[1]);
    }

    /// <summary>
    /// The outline a vessel of these dimensions has at this position, as latitude and longitude
    /// pairs.
    /// </summary>
    public static List<double[]> GetShapePositions(double latitude, double longitude, uint centerToBow, uint centerToStern, uint centerToPort, uint centerToStarboard, uint trueHeading)
    {
        var vessel = new Vessel
        {
            Latitude = latitude,
            Longitude = longitude,
            DimensionToBow = centerToBow,
            DimensionToStern = centerToStern,
            DimensionToPort = centerToPort,
            DimensionToStarboard = centerToStarboard,
            TrueHeading = trueHeading
        };
        vessel.CalculateVesselEdges();

        return vessel.VesselShape;
    }
}
