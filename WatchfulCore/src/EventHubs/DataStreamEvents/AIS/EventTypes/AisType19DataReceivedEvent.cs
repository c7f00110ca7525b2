/*
 * Event for received AIS type 19 data, carrying the source name, the decoded data and whether it
 * is the own vessel's. All three go to the positional AIS event base.
 */
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public record AisType19DataReceivedEvent(string SourceName, AisType19Data AisType19Data, bool IsOwnVesselData) : AisPositionalDataReceivedEvent(SourceName, AisType19Data, IsOwnVesselData) { }
}
