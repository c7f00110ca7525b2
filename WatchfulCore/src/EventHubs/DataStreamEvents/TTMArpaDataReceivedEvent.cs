/*
 * Carries TTM data as an ARPA event, so subscribers to either ancestor type receive it.
 */
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents
{
    public record TTMArpaDataReceivedEvent(string SourceName, TTMData TTMData) : ArpaDataReceivedEvent(SourceName)
    {
        public TTMData TTMData { get; init; } = TTMData;
    }
}
