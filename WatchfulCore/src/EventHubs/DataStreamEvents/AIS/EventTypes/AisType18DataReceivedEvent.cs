/*
 * Event for received AIS type 18 data, carrying the source name, the decoded data and whether it
 * is the own vessel's. All three go to the positional AIS event base.
 */
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public record AisType18DataReceivedEvent(string SourceName, AisType18Data AisType18Data, bool IsOwnVesselData) : AisPositionalDataReceivedEvent(SourceName, AisType18Data, IsOwnVesselData) { }
}
