namespace WatchfulCore.NMEA.Classes.GPS.DataTypes
{
    /// <summary>
    /// An RMC fix: position in decimal degrees, speed in knots and course in degrees.
    /// </summary>
    public class RmcData : BaseData
    {
        public double Latitude { get; init; }
        public double Longitude { get; init; }
        public double SpeedOverGround { get; init; }
        public double CourseOverGround { get; init; }
    }
}
