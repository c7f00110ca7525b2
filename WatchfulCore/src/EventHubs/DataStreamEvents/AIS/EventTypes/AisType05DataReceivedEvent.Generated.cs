/*
 * Concrete event for AisType05Data; unlike types 1 and 4 it derives straight from
 * AisDataReceivedEvent, so it is not a positional event.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulCore.EventHubs.DataStreamEvents.AIS;
using WatchfulCore.NMEA.Classes;

public record AisType05DataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.AIS.DataTypes.AisType05Data AisType05Data, bool IsOwnVesselData)
    : AisDataReceivedEvent(SourceName, AisType05Data, IsOwnVesselData);
