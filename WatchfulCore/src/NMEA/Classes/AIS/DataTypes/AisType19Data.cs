/*
 * Combines a position with dynamic fields (speed, course, heading) and static ones (name, ship
 * type, four dimensions); every member is required, so an object initializer must set all of them.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType19Data : AisPositionalData
    {       
        public required string Name { get; init; }
        public required int ShipType { get; init; }
        public required double SpeedOverGround { get; init; }
        public required double CourseOverGround { get; init; }
        public required uint TrueHeading { get; init; }
        public required uint DimensionToBow { get; init; }
        public required uint DimensionToStern { get; init; }
        public required uint DimensionToPort { get; init; }
        public required uint DimensionToStarboard { get; init; }
    }
}
