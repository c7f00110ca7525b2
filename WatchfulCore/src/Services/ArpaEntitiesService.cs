using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;
using WatchfulCore.Sounds;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;

namespace WatchfulCore.Services;

/// <summary>
/// Keeps ARPA radar targets in StaticState.Vessels. TLL and TTM sentences carry a target number
/// rather than an MMSI, so each target is stored under a generated MMSI and found again by its
/// target number.
/// </summary>
public class ArpaEntitiesService : NmeaEntitiesCpaCalculationService
{
    /// <summary>
    /// Number of most recent history speeds averaged with the speed computed from a new TLL fix.
    /// With 3 samples plus one new reading, the mean is taken over 4 values.
    /// </summary>
    private const int sogEasingSamples = 3;

    /// <summary>
    /// Private Events.
    /// </summary>
    private readonly DataStreamEventHub dataStreamEventHub;

    /// <summary>
    /// ArpaEntitiesService's constructor.
    /// </summary>
    public ArpaEntitiesService(DataStreamEventHub dataStreamEventHub,
        AppEventHub appEventHub,
        LocalVesselsRepository localVesselsRepository,
        OwnVesselService ownVesselService,
        IClientProjectService clientProjectService,
        IConfiguration configuration,
        ILogger<ArpaEntitiesService> logger)
        : base(appEventHub, localVesselsRepository, ownVesselService, clientProjectService, configuration, logger)
    {
        this.dataStreamEventHub = dataStreamEventHub;
    }

    /// <summary>
    /// Starts the service subscriptions.
    /// </summary>
    public void Start()
    {
        // Each handler catches and logs its own exceptions, so a bad sentence is logged and does
        // not reach the subscription.
        dataStreamEventHub.Subscribe<TLLArpaDataReceivedEvent>(async e =>
        {
            await HandleTLLArpaDataReceivedEventAsync(((TLLArpaDataReceivedEvent)e).tllData);
        });

        dataStreamEventHub.Subscribe<TTMArpaDataReceivedEvent>(async e =>
        {
            await HandleTTMArpaDataReceivedEventAsync(((TTMArpaDataReceivedEvent)e).TTMData);
        });
    }

    /// <summary>
    /// Processes a TLL sentence received.
    /// </summary>
    /// <param name="tllData">A TLLData object parsed from the TLL NMEA sentence.</param>
    /// <returns></returns>
    private async Task HandleTLLArpaDataReceivedEventAsync(TLLData tllData)
    {
        try
        {
            // A result of 0 means no ARPA vessel has this target number yet; it is the default key
            // returned by FirstOrDefault.
            var vesselModel = GetMmsiFromStaticState(tllData.TargetNumber);
            ARPAVessel arpaVessel;
            if (vesselModel != 0)
            {
                arpaVessel = await UpdateEntityAsync(tllData, vesselModel);

                /// Update the active area distance of the vessel.
                UpdateActiveAreaDistance(arpaVessel.MMSI);
            }
            else
            {
                // A target first seen through TLL is stored with isValid false. Only a later
                // update for the same target number sets it to true.
                arpaVessel = GenerateArpaVessel();
                arpaVessel.Command = tllData.Command;
                arpaVessel.DateTime = DateTime.UtcNow;
                arpaVessel.TargetNumber = tllData.TargetNumber;
                arpaVessel.Latitude = tllData.Latitude;
                arpaVessel.Longitude = tllData.Longitude;
                arpaVessel.Name = tllData.Name;
                arpaVessel.isValid = false;

                await AddEntityAsync(arpaVessel);
            }

            // The vessel must already be in StaticState here, because AddMapEntityHistory looks it
            // up by MMSI; AddEntityAsync puts a new target there first.
            AddMapEntityHistory(arpaVessel);
            await appEventHub.Events.Writer.WriteAsync(new MapRefreshRequestEvent());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
        }
    }

    /// <summary>
    /// Processes a TTM sentence received.
    /// </summary>
    /// <param name="ttmData">A TTMData object parsed from the TTM NMEA sentence.</param>
    private async Task HandleTTMArpaDataReceivedEventAsync(TTMData ttmData)
    {
        try
        {
            var vesselModel = GetMmsiFromStaticState(ttmData.TargetNumber);

            ARPAVessel arpaVessel;

            if (vesselModel != 0)
            {
                arpaVessel = await UpdateEntityAsync(ttmData, vesselModel);
            }
            else
            {
                arpaVessel = GenerateArpaVessel();
                arpaVessel.Name = ttmData.Name;
                arpaVessel.Command = ttmData.Command;
                arpaVessel.DateTime = DateTime.UtcNow;
                arpaVessel.TargetNumber = ttmData.TargetNumber;
                arpaVessel.TargetDistance = ttmData.TargetDistance;
                arpaVessel.BearingFromOwnVessel = ttmData.BearingFromOwnVessel;

                // TTM gives range and bearing from the own vessel. Without an own vessel, a new
                // target keeps the default position of a new ARPAVessel.
                if (ownVesselService.OwnVessel != null)
                {
                    var result = Geographic.FindPointAtDistanceFrom(ownVesselService.OwnVessel.Latitude,
                        ownVesselService.OwnVessel.Longitude,
                        ttmData.BearingFromOwnVessel,
                        ttmData.TargetDistance,
                        ttmData.Units);
                    arpaVessel.Latitude = result[0];
                    arpaVessel.Longitude = result[1];
                }

                arpaVessel.TrueRelative = ttmData.TrueRelative;
                arpaVessel.SpeedOverGround = ttmData.SpeedOverGround;
                arpaVessel.CourseOverGround = ttmData.CourseOverGround;
                arpaVessel.CourseUnits = ttmData.CourseUnits;
                arpaVessel.R_CPA = ttmData.R_CPA;
                arpaVessel.R_TCPA = ttmData.R_TCPA;
                arpaVessel.Units = ttmData.Units;
                arpaVessel.TargetName = ttmData.TargetName;
                arpaVessel.TargetStatus = ttmData.TargetStatus;

                await AddEntityAsync(arpaVessel);
            }

            AddMapEntityHistory(arpaVessel);
            // Runs for new and updated TTM targets alike, after AddEntityAsync has placed a new
            // target in StaticState.
            UpdateActiveAreaDistance(arpaVessel.MMSI);
            await appEventHub.Events.Writer.WriteAsync(new MapRefreshRequestEvent());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
        }
    }

    /// <summary>
    /// Updates the active area distance of the referenced vessel.
    /// NOTE: By referenced vessel is meant the vessel within the
    /// StaticState that is going to be updated.
    /// </summary>
    /// <param name="mmsi">Vessel's MMSI.</param>
    private void UpdateActiveAreaDistance(uint mmsi)
    {
        var clientProject = clientProjectService.ClientProjectUser;

        if (clientProject != null)
        {
            /// Update Distance to Active Area.
            IActivatableArea? activeArea = clientProject.ActiveArea;

            if (activeArea != null)
            {
                // The indexer needs the MMSI to be present; both callers pass a vessel that is
                // already stored.
                var vesselToCalculate = StaticState.Vessels[mmsi];

                vesselToCalculate.ActiveAreaDistanceBearing = Interactions.DistanceToActiveArea(
                    activeArea.AreaGeometry,
                    vesselToCalculate.Longitude,
                    vesselToCalculate.Latitude,
                    "N"
                );

                vesselToCalculate.GuardAreaCPA = WatchfulModels.Utilities.CPAFunctions
                    .GuardAreaCPAFunctions
                    .GetActiveAreaCPA(
                        geometry: activeArea.AreaGeometry,
                        longitude: vesselToCalculate.Longitude,
                        latitude: vesselToCalculate.Latitude,
                        distanceToProjectArea: vesselToCalculate.ActiveAreaDistanceBearing.GetDistance(),
                        speedOverGround: vesselToCalculate.SpeedOverGround,
                        courseOverGround: vesselToCalculate.CourseOverGround
                    );
            }

            // Update DCPA
            // Default is one for now.

            var dcpaMinimumValue = 1;

            // The ALARM branch fires only on entry into ALARM and only with a non-zero guard CPA
            // time, so the sound plays once per entry. Leaving the minimum drops ALARM to WARNING,
            // and no lower.
            var vesselModel = StaticState.Vessels[mmsi];

            /// Alarm goes first off since is the more restrictive, the inside
            /// condition could overwrite.
            if (GuardAreaInteractions.GCPAWithinMinimum(ref vesselModel, dcpaMinimumValue)
                && StaticState.Vessels[mmsi].AlarmState != (int)AlarmState.ALARM
                && StaticState.Vessels[mmsi].AlarmState != (int)AlarmState.GUARD_DANGER
                && StaticState.Vessels[mmsi].GuardAreaCPA.Time != 0)
            {
                StaticState.Vessels[mmsi].AlarmState = (int)AlarmState.ALARM;

                if (configuration.GetBool("AlertSounds"))
                {
                    AppSounds.Alarm();
                }
            }
            else if (GuardAreaInteractions.GCPAOutsideMinimum(ref vesselModel, dcpaMinimumValue)
              && StaticState.Vessels[mmsi].AlarmState == (int)AlarmState.ALARM)
            {
                StaticState.Vessels[mmsi].AlarmState = (int)AlarmState.WARNING;
            }

            // Runs last, so GUARD_DANGER replaces any ALARM or WARNING set above. GUARD_DANGER is
            // dropped to WARNING once the vessel is outside the restricted area.
            CheckInsideRestrictedArea(mmsi);
        }
    }

    /// <summary>
    /// Updates the referenced vessel checking if it's inside a restricted
    /// area.
    /// </summary>
    /// <param name="mmsi">Vessel's MMSI.</param>
    private void CheckInsideRestrictedArea(uint mmsi)
    {
        if (!StaticState.RestrictedAreas.IsEmpty)
        {
            // Only the restricted area stored under 1 is tested.
            if (GuardAreaInteractions.VesselInsidePolygon(StaticState.RestrictedAreas[1], StaticState.Vessels[mmsi]))
            {
                if (StaticState.Vessels[mmsi].AlarmState != (int)AlarmState.GUARD_DANGER)
                {
                    StaticState.Vessels[mmsi].AlarmState = (int)AlarmState.GUARD_DANGER;

                    if (configuration.GetBool("AlertSounds"))
                    {
                        AppSounds.Alarm();
                    }
                }
            }
            else if (StaticState.Vessels[mmsi].AlarmState == (int)AlarmState.GUARD_DANGER)
            {
                StaticState.Vessels[mmsi].AlarmState = (int)AlarmState.WARNING;
            }
        }
    }

    /// <summary>
    /// Updates an entity passed in the parameter with the TTM
    /// data from the TTM sentence.
    /// </summary>
    /// <param name="ttmData">A TTMData object parsed from the TTM NMEA sentence.</param>
    /// <param name="mmsi">A key to find the Vessel object in the dictionary Vessel.</param>
    /// <returns></returns>
    private async Task<ARPAVessel> UpdateEntityAsync(TTMData ttmData, uint mmsi)
    {
        // SOG and COG are taken straight from the sentence. Without an own vessel, the target
        // keeps its previous position.
        StaticState.Vessels[mmsi].Name = ttmData.Name;
        StaticState.Vessels[mmsi].Command = ttmData.Command;
        StaticState.Vessels[mmsi].TargetNumber = ttmData.TargetNumber;
        StaticState.Vessels[mmsi].SpeedOverGround = ttmData.SpeedOverGround;
        StaticState.Vessels[mmsi].CourseOverGround = ttmData.CourseOverGround;

        if (ownVesselService.OwnVessel != null)
        {
            var result = Geographic.FindPointAtDistanceFrom(ownVesselService.OwnVessel.Latitude,
                ownVesselService.OwnVessel.Longitude,
                ttmData.BearingFromOwnVessel,
                ttmData.TargetDistance,
                ttmData.Units);

            StaticState.Vessels[mmsi].Latitude = result[0];
            StaticState.Vessels[mmsi].Longitude = result[1];
        }

        StaticState.Vessels[mmsi].SpeedOverGround = ttmData.SpeedOverGround;
        StaticState.Vessels[mmsi].CourseOverGround = ttmData.CourseOverGround;
        StaticState.Vessels[mmsi].DateTime = DateTime.UtcNow;
        StaticState.Vessels[mmsi].isValid = true;

        /// Save to local database before returning.

        await localVesselsRepository.SaveAsync(StaticState.Vessels[mmsi]);

        return (ARPAVessel)StaticState.Vessels[mmsi];
    }

    private async Task<ARPAVessel> UpdateEntityAsync(TLLData tllData, uint mmsi)
    {
        // This is the target's previous fix, read before it is overwritten below. Distance and
        // course are measured from it to the new fix.
        double ownVesselLat = StaticState.Vessels[mmsi].Latitude;
        double ownVesselLon = StaticState.Vessels[mmsi].Longitude;

        double distanceInNM = Geographic.Distance(ownVesselLat,
            ownVesselLon,
            tllData.Latitude,
            tllData.Longitude,
            "N");

        var now = DateTime.UtcNow;

        StaticState.Vessels[mmsi].Name = tllData.Name;
        StaticState.Vessels[mmsi].Command = tllData.Command;
        StaticState.Vessels[mmsi].TargetNumber = tllData.TargetNumber;
        StaticState.Vessels[mmsi].Latitude = tllData.Latitude;
        StaticState.Vessels[mmsi].Longitude = tllData.Longitude;
        // The course is the bearing from the previous fix to the new one.
        StaticState.Vessels[mmsi].CourseOverGround = Geographic.Bearing(ownVesselLat,
            ownVesselLon,
            tllData.Latitude,
            tllData.Longitude);

        // With no history yet, the speed is stored as 0.
        double speedOverGroundAvg = 0;

        if (!StaticState.Vessels[mmsi].VesselHistory.IsEmpty)
        {
            var vesselHistory = StaticState.Vessels[mmsi]
                .VesselHistory
                .TakeLast(sogEasingSamples);

            double speedOverGroundSum = vesselHistory.Sum(c => c.SpeedOverGround);

            // Must be read before DateTime is set to now below, or the elapsed time would be zero.
            var timeDifference = now - StaticState.Vessels[mmsi].DateTime;

            speedOverGroundAvg = CalculateAverageSpeedOverGround(vesselHistory.Count(),
                speedOverGroundSum,
                distanceInNM,
                timeDifference);
        }

        StaticState.Vessels[mmsi].SpeedOverGround = speedOverGroundAvg;
        StaticState.Vessels[mmsi].DateTime = now;
        StaticState.Vessels[mmsi].isValid = true;

        /// Save to local database before returning.

        await localVesselsRepository.SaveAsync(StaticState.Vessels[mmsi]);

        return (ARPAVessel)StaticState.Vessels[mmsi];
    }

    /// <summary>
    /// Calculates the Avg between the past sogEasingSamples
    /// and the current reading based on the TLL
    /// latitudes and longitudes received.
    /// </summary>
    /// <param name="count">Count.</param>
    /// <param name="speedOverGroundSum">Accumulated Speed Over Ground.</param>
    /// <param name="distanceInKnots">Distance in Knots.</param>
    /// <param name="timeDifference">TimeSpan.</param>
    /// <param name="rounding">How many numbers after the decimal delimiter.</param>
    /// <returns>A double number.</returns>
    public static double CalculateAverageSpeedOverGround(int count,
        double speedOverGroundSum,
        double distanceInKnots,
        TimeSpan timeDifference,
        int rounding = 2)
    {
        // The caller passes a count of 1 to 3, never 0. Example: history speeds 10, 12 and 14 give
        // a sum of 36. A computed speed of 16 gives (36+16)/4 = 13. A computed speed of 0 or less
        // is ignored, giving 36/3 = 12. The result is rounded to 2 decimals.
        var averageSpeedOverGround = speedOverGroundSum / count;

        var speedOverGroundCalculated = Geographic
            .CalculateSpeedOverGround(distanceInKnots, timeDifference);

        if (speedOverGroundCalculated > 0)
        {
            speedOverGroundSum += speedOverGroundCalculated;
            // +1 for inserting another sample
            averageSpeedOverGround = speedOverGroundSum / (count + 1);
        }

        return Math.Round(averageSpeedOverGround, rounding);
    }

    /// <summary>
    /// Adds a Vessel object to the concurrent dictionary.
    /// </summary>
    /// <param name="arpaVessel">An ARPAVessel object.</param>
    private async Task AddEntityAsync(ARPAVessel arpaVessel)
    {
        // If the MMSI is already present, TryAdd keeps the existing entry, and the writes below go
        // to that entry.
        _ = StaticState.Vessels.TryAdd(arpaVessel.MMSI, arpaVessel);

        /// First Synchronize with local database to make sure
        /// to bring old data from the Dimensions; static data is
        /// overwritten by AIS.

        await localVesselsRepository.SynchronizeStaticInformation(arpaVessel);

        // Copied after synchronization, so the name and flagged dimensions on arpaVessel are
        // written to the stored entry before it is saved.
        StaticState.Vessels[arpaVessel.MMSI].Name = arpaVessel.Name;

        if (arpaVessel.AreDimensionsUpdated)
        {
            StaticState.Vessels[arpaVessel.MMSI].DimensionToBow = arpaVessel.DimensionToBow;
            StaticState.Vessels[arpaVessel.MMSI].DimensionToPort = arpaVessel.DimensionToPort;
            StaticState.Vessels[arpaVessel.MMSI].DimensionToStarboard = arpaVessel.DimensionToStarboard;
            StaticState.Vessels[arpaVessel.MMSI].DimensionToStern = arpaVessel.DimensionToStern;
            StaticState.Vessels[arpaVessel.MMSI].AreDimensionsUpdated = true;
        }

        /// Save to local database before returning.

        await localVesselsRepository.SaveAsync(StaticState.Vessels[arpaVessel.MMSI]);
    }

    /// <summary>
    /// Gets the MMSI that is contained in the Static State
    /// variable given a TargetNumber.
    /// </summary>
    /// <returns>An uint corresponding to the MMSI number.</returns>
    /// <param name="targetNumber">A uint corresponding to the target number.</param>
    private uint GetMmsiFromStaticState(uint targetNumber)
    {
        // Returns the first match found. If two ARPA vessels share a target number, which one is
        // returned is not defined by dictionary enumeration.
        return StaticState.Vessels
            .FirstOrDefault(v => v.Value.IsARPA && v.Value.TargetNumber == targetNumber).Key;
    }

    /// <summary>
    /// Bundle Vessel model to a Vessel History Model.
    /// </summary>
    /// <param name="vessel">Vessel's model.</param>
    private static void AddMapEntityHistory(ARPAVessel vessel)
    {
        // History is appended to the stored entry, not to the object passed in.
        var originalVessel = StaticState.Vessels[vessel.MMSI];
        var vesselHistoryModel = new VesselHistory
        {
            MMSI = vessel.MMSI,
            Latitude = vessel.Latitude,
            Longitude = vessel.Longitude,
            SpeedOverGround = vessel.SpeedOverGround,
            CreatedDate = vessel.DateTime,
            ModifiedDate = DateTime.UtcNow,
        };
        originalVessel.AddVesselHistory(vesselHistoryModel);
    }

    /// <summary>
    /// Generates a dummy ARPAModel.
    /// </summary>
    public static ARPAVessel GenerateArpaVessel()
    {
        /// Generate a new temporary MMSI because ARPA does not send a MMSI ID.
        return new ARPAVessel
        {
            MMSI = VesselHelper.GenerateMMSI(),
            DateTime = DateTime.UtcNow,
            ShipType = -1
        };
    }
}
