/*
 * Static vessel data without a position: a name, a ship type and four distances to bow, stern,
 * port and starboard, all required at construction.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType05Data : BaseDataWithMmsi
    {       
        public required string Name { get; init; }
        public required int ShipType { get; init; }
        public required uint DimensionToBow { get; init; }
        public required uint DimensionToStern { get; init; }
        public required uint DimensionToPort { get; init; }
        public required uint DimensionToStarboard { get; init; }
    }
}
