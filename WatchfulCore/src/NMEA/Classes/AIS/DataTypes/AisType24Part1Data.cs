/*
 * Second static part: ship type and four dimensions; its parser fills DateTime with the reception
 * time, not a sent timestamp.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType24Part1Data : BaseDataWithMmsi
    {               
        public required int ShipType { get; init; }
        public required uint DimensionToBow { get; init; }
        public required uint DimensionToStern { get; init; }
        public required uint DimensionToPort { get; init; }
        public required uint DimensionToStarboard { get; init; }
    }
}
