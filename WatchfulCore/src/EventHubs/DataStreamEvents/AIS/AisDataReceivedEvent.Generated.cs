/*
 * Defines the shared shape of AIS data events: a source name, a payload of type BaseDataWithMmsi
 * and an own-vessel flag.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.AIS;
using WatchfulCore.NMEA.Classes;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.EventHubs.DataStreamEvents;

public abstract record AisDataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.BaseDataWithMmsi Data, bool IsOwnVesselData)
    : DataStreamDataReceivedEvent(SourceName);
