/*
 * Event for AIS type 24 part 1 data. The same object is exposed as the typed AisType24Part1Data
 * property and, through the base, as AisType24Data.
 */
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public record AisType24Part1DataReceivedEvent(string SourceName, AisType24Part1Data AisType24Part1Data, bool IsOwnVesselData) : AisType24DataReceivedEvent(SourceName, AisType24Part1Data, IsOwnVesselData) { }
}
