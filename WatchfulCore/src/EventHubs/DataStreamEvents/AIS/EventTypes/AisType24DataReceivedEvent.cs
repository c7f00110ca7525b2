/*
 * Abstract base for AIS type 24 part events such as Part0 and Part1. It accepts any
 * BaseDataWithMmsi and derives from the general AIS event, not the positional one.
 */
using WatchfulCore.NMEA.Classes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;

namespace WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes
{
    public abstract record AisType24DataReceivedEvent(string SourceName, BaseDataWithMmsi AisType24Data, bool IsOwnVesselData) : AisDataReceivedEvent(SourceName, AisType24Data, IsOwnVesselData) { }
}
