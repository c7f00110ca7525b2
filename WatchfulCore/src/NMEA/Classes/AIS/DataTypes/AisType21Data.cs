/*
 * A positioned object with a name and four dimensions but no speed, course, heading or ship type.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType21Data : AisPositionalData
    {       
        public required string Name { get; init; }
        public required uint DimensionToBow { get; init; }
        public required uint DimensionToStern { get; init; }
        public required uint DimensionToPort { get; init; }
        public required uint DimensionToStarboard { get; init; }
    }
}
