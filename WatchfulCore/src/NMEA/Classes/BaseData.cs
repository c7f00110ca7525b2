namespace WatchfulCore.NMEA.Classes
{
    /// <summary>
    /// What every parsed sentence carries: its message type, its sentence command and when it was
    /// received.
    /// </summary>
    public class BaseData
    {
        public uint MessageType { get; init; }
        public string Command { get; init; } = string.Empty;
        public DateTime DateTime { get; init; }
    }

    /// <summary>
    /// A parsed AIS message, which always names the vessel it is about.
    /// </summary>
    public abstract class BaseDataWithMmsi : BaseData
    {
        public uint MMSI { get; init; }
    }
}
