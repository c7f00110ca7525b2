/*
 * Carries TLL data as an ARPA event, so subscribers to either ancestor type receive it.
 */
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents;

public record TLLArpaDataReceivedEvent(string SourceName, TLLData tllData) : ArpaDataReceivedEvent(SourceName)
{
    public TLLData tllData { get; init; } = tllData;
}
