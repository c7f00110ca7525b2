/*
 * Holds one parsed TTM target: distance, bearing, speed, course, R_CPA and R_TCPA as doubles, with
 * their unit and reference letters kept as raw strings. String members default to empty, so any
 * left unset read as "".
 */
namespace WatchfulCore.NMEA.Classes.ARPA.DataTypes
{
    public class TTMData
    {
        public uint TargetNumber { get; init; }
        public double TargetDistance { get; init; }
        public double BearingFromOwnVessel { get; init; }
        public double SpeedOverGround { get; init; }
        public double CourseOverGround { get; init; }
        public double R_CPA { get; init; }
        public double R_TCPA { get; init; }
        public string Name { get; init; } = "";
        public string Command { get; init; } = "";
        public string TrueRelative { get; init; } = "";
        public string CourseUnits { get; init; } = "";
        public string Units { get; init; } = "";
        public string TargetName { get; init; } = "";
        public string TargetStatus { get; init; } = "";
        public string ReferenceTarget { get; init; } = "";
    }
}
