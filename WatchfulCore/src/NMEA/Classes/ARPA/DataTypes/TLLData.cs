/*
 * Holds one parsed TLL target: number, coordinates, name and command. Strings default to empty,
 * and TLL.Parse leaves ReferenceTarget unset.
 */
namespace WatchfulCore.NMEA.Classes.ARPA.DataTypes
{
    public class TLLData
    {
        public uint TargetNumber { get; init; }
        public double Latitude { get; init; }
        public double Longitude { get; init; }
        public string Name { get; init; } = "";
        public string Command { get; init; } = "";
        public string ReferenceTarget { get; init; } = "";
    }
}
