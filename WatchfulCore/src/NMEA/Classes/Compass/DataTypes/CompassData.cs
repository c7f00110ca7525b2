/*
 * Heading in whole degrees; HDT.Parse rounds the sentence value into it.
 */
namespace WatchfulCore.NMEA.Classes.Compass.DataTypes
{
    public class CompassData : BaseData
    {
        public uint TrueHeading { get; init; } 
    }
}
