/*
 * Serves as the base record for GPS events and holds the parsed data as BaseData, so one
 * subscription can handle any derived GPS event.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.NMEA.Classes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.GPS
{
    public record GpsDataReceivedEvent(string SourceName, BaseData BaseData) : DataStreamDataReceivedEvent(SourceName)
    {
        public BaseData BaseData { get; init; } = BaseData;

    }
}
