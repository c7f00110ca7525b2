/*
 * Keeps one in-memory record of the vessel this installation runs on and updates it from compass,
 * GPS and AIS events. The constructor subscribes a handler on the data stream hub for each of
 * eight event types. OwnVessel stays null until Start creates it from an MMSI, and every handler
 * changes nothing while it is null, so events before Start or after Stop are dropped. Each handler
 * copies the message fields onto the record, starts a background save, then merges and removes any
 * copy of the same MMSI held in StaticState.Vessels. The AIS handlers also set
 * IsOwnVesselDatastreamChecked by comparing MMSIs.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulCore.NMEA.Classes.Compass.DataTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.CPAFunctions;

namespace WatchfulCore.Services
{
    public class OwnVesselService : NmeaEntitiesBaseService
    {
        private readonly DataStreamEventHub dataStreamEventHub;
        public OwnVesselService(
            DataStreamEventHub dataStreamEventHub,
            AppEventHub appEventHub,
            LocalVesselsRepository localVesselsRepository,
            IClientProjectService? clientProjectService,
            IConfiguration configuration,
            ILogger<OwnVesselService> logger) : base(appEventHub, localVesselsRepository, clientProjectService, configuration, logger)
        {
            this.dataStreamEventHub = dataStreamEventHub;
            // Each lambda casts the hub's event back to its concrete type. The subscriptions last
            // as long as the service: Stop does not remove them, it only nulls OwnVessel so the
            // handlers fall through.
            dataStreamEventHub.Subscribe<CompassDataReceivedEvent>(e => HandleCompassDataEventReceivedEvent((CompassDataReceivedEvent)e));
            dataStreamEventHub.Subscribe<GgaDataReceivedEvent>(e => HandleGgaDataReceivedEvent((GgaDataReceivedEvent)e));
            dataStreamEventHub.Subscribe<RmcDataReceivedEvent>(e => HandleRmcDataReceivedEvent((RmcDataReceivedEvent)e));
            dataStreamEventHub.Subscribe<GLLDataReceivedEvent>(e => HandleGLLDataReceivedEvent((GLLDataReceivedEvent)e));
            dataStreamEventHub.Subscribe<AisType01DataReceivedEvent>(e => HandleType01DataReceivedEvent((AisType01DataReceivedEvent)e));
            dataStreamEventHub.Subscribe<AisType05DataReceivedEvent>(e => HandleType05DataReceivedEvent((AisType05DataReceivedEvent)e));
            dataStreamEventHub.Subscribe<AisType18DataReceivedEvent>(e => HandleType18DataReceivedEvent((AisType18DataReceivedEvent)e));
            dataStreamEventHub.Subscribe<AisType19DataReceivedEvent>(e => HandleType19DataReceivedEvent((AisType19DataReceivedEvent)e));
        }

        /// <summary>
        /// Null before Start and after Stop. Each handler reads it once into a local through a
        /// pattern match, so a Stop during a handler does not null the record that handler is
        /// writing.
        /// </summary>
        public OwnVessel? OwnVessel { get; set; }

        /// <summary>
        /// True when the latest own-vessel AIS message (type 1, 5, 18 or 19) carried the same MMSI
        /// as OwnVessel, and false when it carried another. GPS and compass events leave it
        /// unchanged, and Stop clears it.
        /// </summary>
        public bool IsOwnVesselDatastreamChecked { get; set; }

        /// <summary>
        /// Replaces any previous record with a fresh one that holds only the MMSI; the other fields
        /// fill in as events arrive. IsOwnVesselDatastreamChecked is not reset here.
        /// </summary>
        public void Start(uint mmsi)
        {
            OwnVessel = new OwnVessel(mmsi);
        }

        /// <summary>
        /// Runs as the last step of each update. It acts only when StaticState.Vessels holds an
        /// entry for this MMSI and OwnVessel exists: it copies history, position, speed, course and
        /// the dimensions flag from that entry, then removes the entry. Because it runs after the
        /// handler's own assignments, an existing entry's position, speed and course replace the
        /// values the handler just wrote. With no entry it does nothing.
        /// </summary>
        private void AttemptToRemoveStaticStateOwnVessel(uint mmsi)
        {
            // We save entities to static state and periodically save to database in NmeaDatastreamService, but this is our OwnVessel all along
            // so we don't want to include it in the periodic save to database, so we try to remove it here. (Or add up-to-date-data from static-state if we've failed)
            if (StaticState.Vessels.TryGetValue(mmsi, out var vessel))
            {
                if (OwnVessel is not null)
                {
                    OwnVessel.VesselHistory = vessel.VesselHistory;
                    OwnVessel.Latitude = vessel.Latitude;
                    OwnVessel.Longitude = vessel.Longitude;
                    OwnVessel.SpeedOverGround = vessel.SpeedOverGround;
                    OwnVessel.CourseOverGround = vessel.CourseOverGround;
                    // Copying the flag means dimensions already taken from the static-state record
                    // are not overwritten by a later type 5 or 19 message.
                    OwnVessel.AreDimensionsUpdated = vessel.AreDimensionsUpdated;

                    StaticState.Vessels.TryRemove(mmsi, out _);
                }
            }
        }

        /// <summary>
        /// Compass messages carry only heading and time, so position, speed and course are left
        /// untouched, and the plain Save is used rather than the positional one.
        /// </summary>
        private void HandleCompassDataEventReceivedEvent(CompassDataReceivedEvent e)
        {
            CompassData data = e.CompassData;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.TrueHeading = data.TrueHeading;
                    ownVessel.DateTime = data.DateTime;

                    // The save runs on the thread pool without being awaited, so the handler
                    // returns at once and the catch below covers only the synchronous updates. The
                    // task holds the same ownVessel object that this method keeps changing
                    // afterwards.
                    _ = Task.Run(() => Save(ownVessel));

                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling Compass data received event");
            }
        }

        private void HandleGgaDataReceivedEvent(GgaDataReceivedEvent e)
        {
            GgaData data = e.GgaData;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    // GGA sets position and FlatCoord but not speed or course, which keep their
                    // previous values.
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    // FlatCoord is recomputed from every new latitude and longitude so that it
                    // stays in step with the position fields.
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);

                    // GGA, RMC and the AIS position reports use GeneratePositionalDataAndSave,
                    // while GLL updates position the same way but calls the plain Save.
                    _ = Task.Run(() => GeneratePositionalDataAndSave(ownVessel));

                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling GGA data received event");
            }
        }

        /// <summary>
        /// RMC is the only GPS sentence handled here that also supplies speed and course over
        /// ground.
        /// </summary>
        private void HandleRmcDataReceivedEvent(RmcDataReceivedEvent e)
        {
            RmcData data = e.RmcData;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);
                    ownVessel.SpeedOverGround = data.SpeedOverGround;
                    ownVessel.CourseOverGround = data.CourseOverGround;

                    _ = Task.Run(() => GeneratePositionalDataAndSave(ownVessel));

                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling RMC data received event");
            }
        }

        /// <summary>
        /// Makes the same position update as GGA and leaves speed and course as they were. It saves
        /// with Save, so whatever GeneratePositionalDataAndSave adds is not produced for GLL fixes.
        /// </summary>
        private void HandleGLLDataReceivedEvent(GLLDataReceivedEvent e)
        {
            GLLData data = e.GLLData;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);

                    _ = Task.Run(() => Save(ownVessel));

                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling GLL data received event");
            }
        }

        /// <summary>
        /// AIS position report for the own vessel: besides position it sets speed, course and
        /// heading. Events that are not flagged IsOwnVesselData are ignored.
        /// </summary>
        private void HandleType01DataReceivedEvent(AisType01DataReceivedEvent e)
        {
            if (!e.IsOwnVesselData)
            {
                return;
            }

            AisType01Data data = e.AisType01Data;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);
                    ownVessel.SpeedOverGround = data.SpeedOverGround;
                    ownVessel.CourseOverGround = data.CourseOverGround;
                    ownVessel.TrueHeading = data.TrueHeading;

                    _ = Task.Run(() => GeneratePositionalDataAndSave(ownVessel));

                    // A message flagged as own-vessel data but carrying a different MMSI from the
                    // one given to Start sets the flag false, although that message's data has
                    // already been written onto the record above.
                    IsOwnVesselDatastreamChecked = ownVessel.MMSI == data.MMSI;
                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling AIS type 1 data received event");
            }
        }

        /// <summary>
        /// Static and voyage data: it sets name and ship type and, only once, the dimensions. It
        /// has no position, so the plain Save is used.
        /// </summary>
        private void HandleType05DataReceivedEvent(AisType05DataReceivedEvent e)
        {
            if (!e.IsOwnVesselData)
            {
                return;
            }

            AisType05Data data = e.AisType05Data;

            try
            {
                // Checked against the message's MMSI. Every handler ends by removing this entry,
                // so once an earlier update has removed it, type 5 messages are ignored unless
                // something adds the entry back.
                if (!StaticState.Vessels.ContainsKey(data.MMSI))
                {
                    return;
                }

                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Name = data.Name;
                    ownVessel.ShipType = data.ShipType;

                    // Dimensions are written only while AreDimensionsUpdated is false. The first
                    // type 5 or 19 message, or a flag copied from static state, fixes them, and
                    // later reports do not change them.
                    if (!ownVessel.AreDimensionsUpdated)
                    {
                        ownVessel.DimensionToBow = data.DimensionToBow;
                        ownVessel.DimensionToStern = data.DimensionToStern;
                        ownVessel.DimensionToPort = data.DimensionToPort;
                        ownVessel.DimensionToStarboard = data.DimensionToStarboard;
                        ownVessel.AreDimensionsUpdated = true;
                    }

                    _ = Task.Run(() => Save(ownVessel));

                    IsOwnVesselDatastreamChecked = ownVessel.MMSI == data.MMSI;
                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling AIS type 5 data received event");
            }
        }

        /// <summary>
        /// Class B position report, handled the same way as type 1.
        /// </summary>
        private void HandleType18DataReceivedEvent(AisType18DataReceivedEvent e)
        {
            if (!e.IsOwnVesselData)
            {
                return;
            }

            AisType18Data data = e.AisType18Data;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);
                    ownVessel.SpeedOverGround = data.SpeedOverGround;
                    ownVessel.CourseOverGround = data.CourseOverGround;
                    ownVessel.TrueHeading = data.TrueHeading;

                    _ = Task.Run(() => GeneratePositionalDataAndSave(ownVessel));

                    IsOwnVesselDatastreamChecked = ownVessel.MMSI == data.MMSI;
                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling AIS type 18 data received event");
            }
        }

        /// <summary>
        /// Combines a type 18 style position update with the name, ship type and one-time dimension
        /// logic of type 5. Unlike type 5, it does not require a static-state entry.
        /// </summary>
        private void HandleType19DataReceivedEvent(AisType19DataReceivedEvent e)
        {
            if (!e.IsOwnVesselData)
            {
                return;
            }

            AisType19Data data = e.AisType19Data;

            try
            {
                if (OwnVessel is OwnVessel ownVessel)
                {
                    ownVessel.DateTime = data.DateTime;
                    ownVessel.MessageType = data.MessageType;
                    ownVessel.Command = data.Command;
                    ownVessel.Name = data.Name;
                    ownVessel.ShipType = data.ShipType;
                    ownVessel.Latitude = data.Latitude;
                    ownVessel.Longitude = data.Longitude;
                    ownVessel.FlatCoord = TargetVesselCPAFunctions.FlatCoordInit(data.Latitude, data.Longitude);
                    ownVessel.SpeedOverGround = data.SpeedOverGround;
                    ownVessel.CourseOverGround = data.CourseOverGround;
                    ownVessel.TrueHeading = data.TrueHeading;

                    if (!ownVessel.AreDimensionsUpdated)
                    {
                        ownVessel.DimensionToBow = data.DimensionToBow;
                        ownVessel.DimensionToStern = data.DimensionToStern;
                        ownVessel.DimensionToPort = data.DimensionToPort;
                        ownVessel.DimensionToStarboard = data.DimensionToStarboard;
                        ownVessel.AreDimensionsUpdated = true;
                    }

                    _ = Task.Run(() => GeneratePositionalDataAndSave(ownVessel));

                    IsOwnVesselDatastreamChecked = ownVessel.MMSI == data.MMSI;
                    AttemptToRemoveStaticStateOwnVessel(ownVessel.MMSI);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling AIS type 19 data received event");
            }
        }
        /// <summary>
        /// Drops the record and clears the check flag. The subscriptions stay active, so later
        /// events are ignored until Start is called again, while saves already started keep their
        /// own reference.
        /// </summary>
        public void Stop()
        {
            OwnVessel = null;
            IsOwnVesselDatastreamChecked = false;
        }
    }
}
