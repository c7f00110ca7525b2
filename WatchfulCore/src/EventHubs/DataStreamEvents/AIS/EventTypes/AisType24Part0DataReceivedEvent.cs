/*
 * Event for AIS type 24 part 0 data. The same object is exposed as the typed AisType24Part0Data
 * property and, through the base, as AisType24Data.
 */
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public record AisType24Part0DataReceivedEvent(string SourceName, AisType24Part0Data AisType24Part0Data, bool IsOwnVesselData) : AisType24DataReceivedEvent(SourceName, AisType24Part0Data, IsOwnVesselData) { }
}
