/*
 * Groups ARPA events under one base type that a subscriber can match.
 */
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents
{
    public record ArpaDataReceivedEvent(string SourceName) : DataStreamDataReceivedEvent(SourceName)
    {
    }
}
