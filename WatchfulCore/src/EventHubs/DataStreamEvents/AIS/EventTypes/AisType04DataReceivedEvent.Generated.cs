/*
 * Concrete event for AisType04Data; the one payload object is reachable as AisType04Data,
 * AisPositionalData and Data through the base chain.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulCore.EventHubs.DataStreamEvents.AIS;
using WatchfulCore.NMEA.Classes;

public record AisType04DataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.AIS.DataTypes.AisType04Data AisType04Data, bool IsOwnVesselData)
    : AisPositionalDataReceivedEvent(SourceName, AisType04Data, IsOwnVesselData);
