/*
 * Concrete event for AisType01Data; the one payload object is reachable as AisType01Data,
 * AisPositionalData and Data through the base chain.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulCore.EventHubs.DataStreamEvents.AIS;
using WatchfulCore.NMEA.Classes;

public record AisType01DataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.AIS.DataTypes.AisType01Data AisType01Data, bool IsOwnVesselData)
    : AisPositionalDataReceivedEvent(SourceName, AisType01Data, IsOwnVesselData);
