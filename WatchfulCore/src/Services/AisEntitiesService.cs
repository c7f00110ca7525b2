/*
 * Turns decoded AIS messages from the data stream hub into entries in the shared
 * StaticState.Vessels table, keyed by MMSI. Start registers one handler per message type. Each
 * handler drops own-vessel data once an own vessel is known, then either updates the existing
 * Vessel while holding a lock on that object or, for messages that carry a position, builds a new
 * Vessel. Further work is queued with Task.Run to the inherited GeneratePositionalDataAndSave,
 * Save or AddVessel, so every handler returns before that work finishes. Type 5 and both type 24
 * messages never create a vessel; they only update one that a positional message has already
 * produced.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;

namespace WatchfulCore.Services
{
    /// <summary>
    /// Relies on the inherited ownVesselService, appEventHub and logger members and on the
    /// inherited AddVessel, Save and GeneratePositionalDataAndSave methods; the handlers here copy
    /// AIS fields onto Vessel objects and decide which of those methods to queue.
    /// </summary>
    public class AisEntitiesService : NmeaEntitiesCpaCalculationService
    {
        /// <summary>
        /// Source of the decoded AIS events. It is kept only for Start, because every other
        /// dependency is passed to the base class.
        /// </summary>
        private readonly DataStreamEventHub dataStreamEventHub;

        /// <summary>
        /// Passes every dependency except the data stream hub to the base constructor. No
        /// subscription happens here, so no AIS event is handled until Start is called.
        /// </summary>
        public AisEntitiesService(DataStreamEventHub dataStreamEventHub,
                                  AppEventHub appEventHub,
                                  LocalVesselsRepository localVesselsRepository,
                                  OwnVesselService ownVesselService,
                                  IClientProjectService clientProjectService,
                                  Microsoft.Extensions.Configuration.IConfiguration configuration,
                                  Microsoft.Extensions.Logging.ILogger<AisEntitiesService> logger): base(appEventHub,
                                                                                                         localVesselsRepository,
                                                                                                         ownVesselService,
                                                                                                         clientProjectService,
                                                                                                         configuration,
                                                                                                         logger)
        {
            this.dataStreamEventHub = dataStreamEventHub;
        }

        /// <summary>
        /// Registers eight handlers, one per AIS message kind. Each lambda casts the incoming event
        /// to the type it subscribed for, so the cast relies on the hub delivering events by that
        /// type argument; any other event type reaching a lambda would throw InvalidCastException
        /// inside it.
        /// </summary>
        public void Start()
        {
            dataStreamEventHub.Subscribe<AisType01DataReceivedEvent>((e) =>
            {
                HandleType01DataReceivedEvent((AisType01DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType04DataReceivedEvent>((e) =>
            {
                HandleType04DataReceivedEvent((AisType04DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType05DataReceivedEvent>((e) =>
            {
                HandleType05DataReceivedEvent((AisType05DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType18DataReceivedEvent>((e) =>
            {
                HandleType18DataReceivedEvent((AisType18DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType19DataReceivedEvent>((e) =>
            {
                HandleType19DataReceivedEvent((AisType19DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType21DataReceivedEvent>((e) =>
            {
                HandleType21DataReceivedEvent((AisType21DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType24Part0DataReceivedEvent>((e) =>
            {
                HandleType24Part0DataReceivedEvent((AisType24Part0DataReceivedEvent)e);
            });

            dataStreamEventHub.Subscribe<AisType24Part1DataReceivedEvent>((e) =>
            {
                HandleType24Part1DataReceivedEvent((AisType24Part1DataReceivedEvent)e);
            });
        }

        /// <summary>
        /// Class A position report. It updates position, speed, course and heading on a known
        /// vessel, or creates a vessel when the MMSI is new.
        /// </summary>
        private void HandleType01DataReceivedEvent(AisType01DataReceivedEvent e)
        {
            // Own-vessel data is dropped only once ownVesselService holds an own vessel. Before
            // that it is processed like any other report. For example, with IsOwnVesselData true
            // and OwnVessel null, the vessel is stored or updated with IsOwnVessel set to true.
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType01Data aisType01Data = e.AisType01Data;

            try
            {
                // ContainsKey and the indexer below are separate lookups. Locking the Vessel
                // instance itself serializes field updates from different handlers for the same
                // MMSI, while handlers for other MMSIs run in parallel.
                if (StaticState.Vessels.ContainsKey(aisType01Data.MMSI))
                {
                    lock (StaticState.Vessels[aisType01Data.MMSI])
                    {
                        Vessel tempVessel = StaticState.Vessels[aisType01Data.MMSI];

                        // Every handler overwrites DateTime, MessageType, Command and IsOwnVessel,
                        // so these fields always describe the latest message of any type for this
                        // MMSI.
                        tempVessel.DateTime = aisType01Data.DateTime;
                        tempVessel.MessageType = aisType01Data.MessageType;
                        tempVessel.Command = aisType01Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        tempVessel.Latitude = aisType01Data.Latitude;
                        tempVessel.Longitude = aisType01Data.Longitude;
                        tempVessel.SpeedOverGround = aisType01Data.SpeedOverGround;
                        tempVessel.CourseOverGround = aisType01Data.CourseOverGround;
                        tempVessel.TrueHeading = aisType01Data.TrueHeading;

                        // The task is queued while the lock is held, but it runs on a pool thread
                        // after the lock is released, so it reads tempVessel without this lock.
                        // Exceptions raised inside it surface on the task and do not reach the
                        // catch block below.
                        Task.Run(async () => await GeneratePositionalDataAndSave(tempVessel));
                    }
                }
                else
                {
                    // New MMSI. The Vessel is fully built here and handed to AddVessel. This
                    // method does not insert it into StaticState.Vessels itself, so further
                    // messages for the same MMSI also take this branch until an entry for it
                    // appears there.
                    Vessel vessel = new Vessel()
                    {
                        MMSI = aisType01Data.MMSI,
                        DateTime = aisType01Data.DateTime,
                        MessageType = aisType01Data.MessageType,
                        Command = aisType01Data.Command,
                        IsOwnVessel = e.IsOwnVesselData,
                        Latitude = aisType01Data.Latitude,
                        Longitude = aisType01Data.Longitude,
                        SpeedOverGround = aisType01Data.SpeedOverGround,
                        CourseOverGround = aisType01Data.CourseOverGround,
                        TrueHeading = aisType01Data.TrueHeading
                    };

                    Task.Run(async () => await AddVessel(vessel));
                }
            }
            catch (Exception exc)
            {
                // Failures in the lookup or in the field updates are logged and swallowed, so one
                // bad message does not stop later events from being handled.
                logger.LogError(exc, "Error handling AIS type 1 data received event");
            }
        }

        /// <summary>
        /// Base station report. Only time and position are copied, so an existing entry keeps its
        /// previous speed, course and heading, and a new entry is created without them.
        /// </summary>
        private void HandleType04DataReceivedEvent(AisType04DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType04Data aisType04Data = e.AisType04Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType04Data.MMSI))
                {
                    Vessel tempVessel;

                    lock (StaticState.Vessels[aisType04Data.MMSI])
                    {
                        tempVessel = StaticState.Vessels[aisType04Data.MMSI];

                        tempVessel.DateTime = aisType04Data.DateTime;
                        tempVessel.MessageType = aisType04Data.MessageType;
                        tempVessel.Command = aisType04Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        tempVessel.Latitude = aisType04Data.Latitude;
                        tempVessel.Longitude = aisType04Data.Longitude;

                        Task.Run(async () => await GeneratePositionalDataAndSave(tempVessel));
                    }

                }
                else
                {
                    // A vessel created from a type 4 message does not set the dimension fields or
                    // AreDimensionsUpdated. A later type 5, 19, 21 or 24 part 1 message can
                    // therefore still fill in its dimensions.
                    Vessel vessel = new Vessel()
                    {
                        MMSI = aisType04Data.MMSI,
                        DateTime = aisType04Data.DateTime,
                        MessageType = aisType04Data.MessageType,
                        Command = aisType04Data.Command,
                        IsOwnVessel = e.IsOwnVesselData,
                        Latitude = aisType04Data.Latitude,
                        Longitude = aisType04Data.Longitude,
                    };

                    Task.Run(async () => await AddVessel(vessel));
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 4 data received event");
            }
        }

        /// <summary>
        /// Static and voyage data. It updates the name, the ship type and, once only, the
        /// dimensions of a vessel already in the table. An unknown MMSI is ignored, so static data
        /// that arrives before the first positional message for that MMSI is not kept.
        /// </summary>
        private void HandleType05DataReceivedEvent(AisType05DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType05Data aisType05Data = e.AisType05Data;

            try
            {
                //If the vessels is new in the vessels list, nothing is done.
                if (StaticState.Vessels.ContainsKey(aisType05Data.MMSI))
                {
                    Vessel tempVessel;

                    lock (StaticState.Vessels[aisType05Data.MMSI])
                    {
                        tempVessel = StaticState.Vessels[aisType05Data.MMSI];

                        tempVessel.DateTime = aisType05Data.DateTime;
                        tempVessel.MessageType = aisType05Data.MessageType;
                        tempVessel.Command = aisType05Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        // Name and ship type are overwritten by every type 5 message. Only the
                        // dimensions follow the first-write rule below.
                        tempVessel.Name = aisType05Data.Name;
                        tempVessel.ShipType = aisType05Data.ShipType;

                        //Because the ship may refurbish or expand its top side after it is recorded once,
                        //we keep the dimensions received the first time. If it needs to be updated,
                        //new type 5 data should be requested from within the HMI in the vessels table
                        if (!tempVessel.AreDimensionsUpdated)
                        {
                            // The AreDimensionsUpdated flag is shared with types 19, 21 and 24
                            // part 1, so whichever of these first reaches a vessel sets its
                            // dimensions. Example: a type 21 message creates a vessel with
                            // DimensionToBow 10, then a type 5 message with DimensionToBow 12
                            // arrives. The name and ship type change, but DimensionToBow stays 10.
                            tempVessel.DimensionToBow = aisType05Data.DimensionToBow;
                            tempVessel.DimensionToStern = aisType05Data.DimensionToStern;
                            tempVessel.DimensionToPort = aisType05Data.DimensionToPort;
                            tempVessel.DimensionToStarboard = aisType05Data.DimensionToStarboard;

                            tempVessel.AreDimensionsUpdated = true;
                        }

                        // No position field changes in this handler, and the vessel is queued to
                        // Save instead of GeneratePositionalDataAndSave.
                        Task.Run(async () => await Save(tempVessel));
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 5 data received event");
            }
        }

        /// <summary>
        /// Class B position report. It follows the type 1 handler field for field, both when
        /// updating and when creating a vessel.
        /// </summary>
        private void HandleType18DataReceivedEvent(AisType18DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType18Data aisType18Data = e.AisType18Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType18Data.MMSI))
                {
                    Vessel tempVessel;

                    lock (StaticState.Vessels[aisType18Data.MMSI])
                    {
                        tempVessel = StaticState.Vessels[aisType18Data.MMSI];

                        tempVessel.DateTime = aisType18Data.DateTime;
                        tempVessel.MessageType = aisType18Data.MessageType;
                        tempVessel.Command = aisType18Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        tempVessel.Latitude = aisType18Data.Latitude;
                        tempVessel.Longitude = aisType18Data.Longitude;
                        tempVessel.SpeedOverGround = aisType18Data.SpeedOverGround;
                        tempVessel.CourseOverGround = aisType18Data.CourseOverGround;
                        tempVessel.TrueHeading = aisType18Data.TrueHeading;

                        Task.Run(async () => await GeneratePositionalDataAndSave(tempVessel));
                    }

                }
                else
                {
                    Vessel vessel = new Vessel()
                    {
                        MMSI = aisType18Data.MMSI,
                        DateTime = aisType18Data.DateTime,
                        MessageType = aisType18Data.MessageType,
                        Command = aisType18Data.Command,
                        IsOwnVessel = e.IsOwnVesselData,
                        Latitude = aisType18Data.Latitude,
                        Longitude = aisType18Data.Longitude,
                        SpeedOverGround = aisType18Data.SpeedOverGround,
                        CourseOverGround = aisType18Data.CourseOverGround,
                        TrueHeading = aisType18Data.TrueHeading
                    };

                    Task.Run(async () => await AddVessel(vessel));
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 18 data received event");
            }
        }

        /// <summary>
        /// Extended class B report. It carries both position and static data, so it updates or
        /// creates a vessel with position, speed, course, heading, name, ship type and, if they are
        /// not yet set, dimensions.
        /// </summary>
        private void HandleType19DataReceivedEvent(AisType19DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType19Data aisType19Data = e.AisType19Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType19Data.MMSI))
                {
                    lock (StaticState.Vessels[aisType19Data.MMSI])
                    {
                        Vessel tempVessel = StaticState.Vessels[aisType19Data.MMSI];

                        tempVessel.DateTime = aisType19Data.DateTime;
                        tempVessel.MessageType = aisType19Data.MessageType;
                        tempVessel.Command = aisType19Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        tempVessel.Name = aisType19Data.Name;
                        tempVessel.ShipType = aisType19Data.ShipType;
                        tempVessel.Latitude = aisType19Data.Latitude;
                        tempVessel.Longitude = aisType19Data.Longitude;
                        tempVessel.SpeedOverGround = aisType19Data.SpeedOverGround;
                        tempVessel.CourseOverGround = aisType19Data.CourseOverGround;
                        tempVessel.TrueHeading = aisType19Data.TrueHeading;

                        // Same first-write rule as in the type 5 handler. A vessel that already
                        // has dimensions keeps them, even though this message sends them again.
                        if (!tempVessel.AreDimensionsUpdated)
                        {
                            tempVessel.DimensionToBow = aisType19Data.DimensionToBow;
                            tempVessel.DimensionToStern = aisType19Data.DimensionToStern;
                            tempVessel.DimensionToPort = aisType19Data.DimensionToPort;
                            tempVessel.DimensionToStarboard = aisType19Data.DimensionToStarboard;

                            tempVessel.AreDimensionsUpdated = true;
                        }

                        Task.Run(async () => await GeneratePositionalDataAndSave(tempVessel));
                    }
                }
                else
                {
                    // A vessel created here has its dimensions set and AreDimensionsUpdated
                    // already true. Later type 5, 19, 21 or 24 part 1 messages will therefore not
                    // change its dimensions.
                    Vessel newVessel = new Vessel()
                    {
                        MMSI = aisType19Data.MMSI,
                        DateTime = aisType19Data.DateTime,
                        MessageType = aisType19Data.MessageType,
                        Command = aisType19Data.Command,
                        IsOwnVessel = e.IsOwnVesselData,
                        Name = aisType19Data.Name,
                        ShipType = aisType19Data.ShipType,
                        Latitude = aisType19Data.Latitude,
                        Longitude = aisType19Data.Longitude,
                        SpeedOverGround = aisType19Data.SpeedOverGround,
                        CourseOverGround = aisType19Data.CourseOverGround,
                        TrueHeading = aisType19Data.TrueHeading,
                        DimensionToBow = aisType19Data.DimensionToBow,
                        DimensionToStern = aisType19Data.DimensionToStern,
                        DimensionToPort = aisType19Data.DimensionToPort,
                        DimensionToStarboard = aisType19Data.DimensionToStarboard,
                        AreDimensionsUpdated = true
                    };

                    Task.Run(async () => await AddVessel(newVessel));
                }

                // This runs after both branches, and only after the vessel task has been queued,
                // so the refresh request can be consumed before that task completes. TryWrite does
                // not wait, and its result is not checked.
                appEventHub.Events.Writer.TryWrite(new MapRefreshRequestEvent());
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 19 data received event");
            }
        }

        /// <summary>
        /// Aid-to-navigation report. It updates or creates an entry with name, position and
        /// first-set dimensions. Speed, course, heading and ship type are left untouched.
        /// </summary>
        private void HandleType21DataReceivedEvent(AisType21DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType21Data aisType21Data = e.AisType21Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType21Data.MMSI))
                {
                    lock (StaticState.Vessels[aisType21Data.MMSI])
                    {
                        Vessel tempVessel = StaticState.Vessels[aisType21Data.MMSI];

                        tempVessel.DateTime = aisType21Data.DateTime;
                        tempVessel.MessageType = aisType21Data.MessageType;
                        tempVessel.Command = aisType21Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        // Name is overwritten on every type 21 message for a known MMSI.
                        // Dimensions are copied only while AreDimensionsUpdated is not set.
                        tempVessel.Name = aisType21Data.Name;
                        tempVessel.Latitude = aisType21Data.Latitude;
                        tempVessel.Longitude = aisType21Data.Longitude;

                        if (!tempVessel.AreDimensionsUpdated)
                        {
                            tempVessel.DimensionToBow = aisType21Data.DimensionToBow;
                            tempVessel.DimensionToStern = aisType21Data.DimensionToStern;
                            tempVessel.DimensionToPort = aisType21Data.DimensionToPort;
                            tempVessel.DimensionToStarboard = aisType21Data.DimensionToStarboard;

                            tempVessel.AreDimensionsUpdated = true;
                        }

                        Task.Run(async () => await GeneratePositionalDataAndSave(tempVessel));
                    }
                }
                else
                {
                    // As with type 19, a new entry gets AreDimensionsUpdated set immediately,
                    // which locks in the dimensions sent with this first message.
                    Vessel newVessel = new Vessel()
                    {
                        MMSI = aisType21Data.MMSI,
                        DateTime = aisType21Data.DateTime,
                        MessageType = aisType21Data.MessageType,
                        Command = aisType21Data.Command,
                        IsOwnVessel = e.IsOwnVesselData,
                        Name = aisType21Data.Name,
                        Latitude = aisType21Data.Latitude,
                        Longitude = aisType21Data.Longitude,
                        DimensionToBow = aisType21Data.DimensionToBow,
                        DimensionToStern = aisType21Data.DimensionToStern,
                        DimensionToPort = aisType21Data.DimensionToPort,
                        DimensionToStarboard = aisType21Data.DimensionToStarboard,
                        AreDimensionsUpdated = true
                    };

                    Task.Run(async () => await AddVessel(newVessel));
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 21 data received event");
            }
        }

        /// <summary>
        /// Class B static data, part A. Only the name is updated, and only for an MMSI already in
        /// the table; no vessel is created here.
        /// </summary>
        private void HandleType24Part0DataReceivedEvent(AisType24Part0DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType24Part0Data aisType24Part0Data = e.AisType24Part0Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType24Part0Data.MMSI))
                {
                    lock (StaticState.Vessels[aisType24Part0Data.MMSI])
                    {
                        Vessel tempVessel = StaticState.Vessels[aisType24Part0Data.MMSI];

                        //If the vessel is new in the vessels list, nothing is done.
                        tempVessel.DateTime = aisType24Part0Data.DateTime;
                        tempVessel.MessageType = aisType24Part0Data.MessageType;
                        tempVessel.Command = aisType24Part0Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        tempVessel.Name = aisType24Part0Data.Name;

                        // Only identification fields changed, so the vessel goes to Save and not
                        // to GeneratePositionalDataAndSave.
                        Task.Run(async () => await Save(tempVessel));
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 24 Part 0 data received event");
            }
        }

        /// <summary>
        /// Class B static data, part B. It sets the ship type on a known vessel and fills the
        /// dimensions only if no earlier message set them. Unknown MMSIs are ignored.
        /// </summary>
        private void HandleType24Part1DataReceivedEvent(AisType24Part1DataReceivedEvent e)
        {
            if (ownVesselService.OwnVessel is not null && e.IsOwnVesselData)
                return;

            AisType24Part1Data aisType24Part1Data = e.AisType24Part1Data;

            try
            {
                if (StaticState.Vessels.ContainsKey(aisType24Part1Data.MMSI))
                {
                    Vessel tempVessel;

                    lock (StaticState.Vessels[aisType24Part1Data.MMSI])
                    {
                        tempVessel = StaticState.Vessels[aisType24Part1Data.MMSI];

                        tempVessel.DateTime = aisType24Part1Data.DateTime;
                        tempVessel.MessageType = aisType24Part1Data.MessageType;
                        tempVessel.Command = aisType24Part1Data.Command;
                        tempVessel.IsOwnVessel = e.IsOwnVesselData;
                        // Ship type is overwritten on every part 1 message. Only the dimensions
                        // below are subject to the AreDimensionsUpdated check.
                        tempVessel.ShipType = aisType24Part1Data.ShipType;

                        //Because the ship may refurbish or expand its top side after it is recorded once,
                        //we keep the dimensions received the first time. If it needs to be updated,
                        //new type 5 data should be requested within the HMI in the vessels table
                        if (!tempVessel.AreDimensionsUpdated)
                        {
                            tempVessel.DimensionToBow = aisType24Part1Data.DimensionToBow;
                            tempVessel.DimensionToStern = aisType24Part1Data.DimensionToStern;
                            tempVessel.DimensionToPort = aisType24Part1Data.DimensionToPort;
                            tempVessel.DimensionToStarboard = aisType24Part1Data.DimensionToStarboard;

                            tempVessel.AreDimensionsUpdated = true;
                        }

                        // Queued to Save, as with type 5, because no position field changed.
                        Task.Run(async () => await Save(tempVessel));
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Error handling AIS type 24 Part 1 data received event");
            }
        }
    }
}
