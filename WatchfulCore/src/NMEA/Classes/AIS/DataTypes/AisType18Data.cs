/*
 * Same extra fields as AisType01Data, filled from the Class B parser's bit offsets.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType18Data : AisPositionalData
    {       
        public required double SpeedOverGround { get; init; }
        public required double CourseOverGround { get; init; }
        public required uint TrueHeading { get; init; }
    }
}
