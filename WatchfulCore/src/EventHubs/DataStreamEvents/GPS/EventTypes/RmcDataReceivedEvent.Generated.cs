/*
 * Concrete GPS event carrying RmcData; unlike the AIS events it has no own-vessel flag.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulCore.EventHubs.DataStreamEvents.GPS;
using WatchfulCore.NMEA.Classes;

public record RmcDataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.GPS.DataTypes.RmcData RmcData)
    : GpsDataReceivedEvent(SourceName, RmcData);
