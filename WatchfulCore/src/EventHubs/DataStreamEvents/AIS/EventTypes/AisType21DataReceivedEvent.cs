/*
 * Event for received AIS type 21 data, carrying the source name, the decoded data and whether it
 * is the own vessel's. All three go to the positional AIS event base.
 */
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public record AisType21DataReceivedEvent(string SourceName, AisType21Data AisType21Data, bool IsOwnVesselData) : AisPositionalDataReceivedEvent(SourceName, AisType21Data, IsOwnVesselData) { }
}
