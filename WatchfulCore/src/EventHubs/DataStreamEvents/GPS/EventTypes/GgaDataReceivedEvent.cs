/*
 * Carries GGA data and passes it to the GPS base, which exposes it as BaseData.
 */
using WatchfulCore.NMEA.Classes.GPS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes
{
    public record GgaDataReceivedEvent(string SourceName, GgaData GgaData) : GpsDataReceivedEvent(SourceName, GgaData)
    {
        public GgaData GgaData { get; init; } = GgaData;
    }
}
