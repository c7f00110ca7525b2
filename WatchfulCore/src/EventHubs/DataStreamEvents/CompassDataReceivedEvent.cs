/*
 * Carries compass readings from a named source, and subscribers to the data-stream base type also
 * receive it.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.NMEA.Classes.Compass.DataTypes;


namespace WatchfulCore.EventHubs.DataStreamEvents
{

    public record CompassDataReceivedEvent(string SourceName, CompassData CompassData) : DataStreamDataReceivedEvent(SourceName)
    {
        public CompassData CompassData { get; init; } = CompassData;
    }
}
