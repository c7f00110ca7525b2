/*
 * Concrete GPS event carrying GLLData, passing it and the source name up to GpsDataReceivedEvent.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulCore.EventHubs.DataStreamEvents.GPS;
using WatchfulCore.NMEA.Classes;

public record GLLDataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.GPS.DataTypes.GLLData GLLData)
    : GpsDataReceivedEvent(SourceName, GLLData);
