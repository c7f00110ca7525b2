namespace WatchfulCore.NMEA.Classes.GPS.DataTypes
{
    /// <summary>
    /// A GLL fix: position only, in decimal degrees.
    /// </summary>
    public class GLLData : BaseData
    {
        public double Latitude { get; init; }
        public double Longitude { get; init; }
    }
}
