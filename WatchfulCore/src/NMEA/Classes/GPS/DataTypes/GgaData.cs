namespace WatchfulCore.NMEA.Classes.GPS.DataTypes
{
    /// <summary>
    /// A GGA fix: position only, in decimal degrees.
    /// </summary>
    public class GgaData : BaseData
    {
        public double Latitude { get; init; }
        public double Longitude { get; init; }
    }
}
