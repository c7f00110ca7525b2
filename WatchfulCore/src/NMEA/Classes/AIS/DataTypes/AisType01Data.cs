/*
 * Adds speed, course and heading to a position; speed and course arrive already divided by ten.
 */
namespace WatchfulCore.NMEA.Classes.AIS.DataTypes
{
    public class AisType01Data : AisPositionalData
    {
        public required double SpeedOverGround { get; init; }
        public required double CourseOverGround { get; init; }
        public required uint TrueHeading { get; init; }
    }
}
