/*
 * Narrows AIS events to payloads of type AisPositionalData, so code matching on this one base
 * catches the type 1 and type 4 events.
 */
namespace WatchfulCore.EventHubs.DataStreamEvents.AIS;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulCore.NMEA.Classes;

/// <summary>
/// The same payload object is also exposed as the base Data property.
/// </summary>
public abstract record AisPositionalDataReceivedEvent(string SourceName, WatchfulCore.NMEA.Classes.AIS.DataTypes.AisPositionalData AisPositionalData, bool IsOwnVesselData)
    : AisDataReceivedEvent(SourceName, AisPositionalData, IsOwnVesselData);
