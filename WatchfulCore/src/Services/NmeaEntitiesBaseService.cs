using WatchfulModels;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Utilities;
using WatchfulModels.Extensions;
using WatchfulCore.Sounds;
using WatchfulLocalSqliteDatabase.Repositories;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace WatchfulCore.Services
{
	/// <summary>
	/// Shared handling for incoming vessel reports: merging with stored details, saving, map
	/// refresh, alarms and dropping vessels not heard from recently.
	/// </summary>
	public abstract class NmeaEntitiesBaseService
	{
		private const uint secondsBetweenStaticStateCleanup = 60;
		protected readonly LocalVesselsRepository localVesselsRepository;
		protected readonly AppEventHub appEventHub;
		protected readonly IClientProjectService clientProjectService;
		protected readonly IConfiguration configuration;
		protected readonly ILogger logger;

        protected NmeaEntitiesBaseService(AppEventHub appEventHub, LocalVesselsRepository localVesselsRepository, IClientProjectService clientProjectService, IConfiguration configuration, ILogger logger)
        {
			this.appEventHub = appEventHub;
			this.localVesselsRepository = localVesselsRepository;
			this.clientProjectService = clientProjectService;
			this.configuration = configuration;
			this.logger = logger;
			// Each instance starts its own endless sweep, every 60 seconds, that drops stale
			// vessels from the shared StaticState.Vessels.
			Task.Run(async () =>
			{
				while (true)
				{
					await Task.Delay(TimeSpan.FromSeconds(secondsBetweenStaticStateCleanup));

					RemoveOldVessels();
				}
			}).ConfigureAwait(false);
		}

		protected async Task AddVessel(Vessel vessel)
		{
			// Is the position of the vessel outside of our latitude and longitude? This is a bogus vessel.
			// Also, if we already have the vessel, do not proceed.
			if (vessel.Longitude == 0.0 && vessel.Latitude == 0.0 || StaticState.Vessels.ContainsKey(vessel.MMSI))
			{
				return;
			}

			// Only a vessel not yet in StaticState.Vessels gets here, so stored details merge when
			// it first appears or reappears after being dropped.
			var databaseVessel = await localVesselsRepository.GetEntityByMmsi(vessel.MMSI);

			if (databaseVessel is not null)
			{
				SynchronizeWithLocalData(databaseVessel, ref vessel);
			}
			else
			{
				// Name can be an empty string according to nmea specs. If it is empty, we simply set the name to mmsi number.
				if (vessel.Name == "")
				{
					vessel.Name = vessel.MMSI.ToString();
				}
			}

			MapEntityAuxiliaryMethods(vessel);

			await localVesselsRepository.SaveAsync(vessel);
			StaticState.Vessels.TryAdd(vessel.MMSI, vessel);

			// We send a signal to redraw map layers.
			appEventHub.Events.Writer.TryWrite(new MapRefreshRequestEvent());

			// Sound plays only when alertSounds is configured true; a missing key counts as false.
			if (vessel.AlarmState > 0 && configuration.GetBool("alertSounds", false))
			{
				AppSounds.Alarm();
			}
		}

		// This does the same as AddVessel, but we do not do any database syncing stuffs.
		protected async Task GeneratePositionalDataAndSave(Vessel vessel)
		{
			MapEntityAuxiliaryMethods(vessel);

			await localVesselsRepository.SaveAsync(vessel);

			// We send a signal to redraw map layers.
			appEventHub.Events.Writer.TryWrite(new MapRefreshRequestEvent());

			if (vessel.AlarmState > 0 && configuration.GetBool("alertSounds", false))
			{
				AppSounds.Alarm();
			}
		}

		protected async Task Save(Vessel vessel)
		{
			await localVesselsRepository.SaveAsync(vessel);

			// We send a signal to redraw map layers.
			appEventHub.Events.Writer.TryWrite(new MapRefreshRequestEvent());
		}

		/// <summary>
		/// Incoming values win unless they look unset: a name that is empty or equals the MMSI,
		/// dimensions not updated, or ship type 0.
		/// </summary>
		protected void SynchronizeWithLocalData(Vessel storedVessel, ref Vessel vessel)
		{
			if (storedVessel is not null)
			{
				if (vessel.Name == vessel.MMSI.ToString() || vessel.Name == "")
				{
					vessel.Name = (storedVessel.Name is not null && storedVessel.Name != "") ? storedVessel.Name : storedVessel.MMSI.ToString();
				}

				if (storedVessel.AreDimensionsUpdated && !vessel.AreDimensionsUpdated)
				{
					vessel.DimensionToBow = storedVessel.DimensionToBow;
					vessel.DimensionToPort =storedVessel.DimensionToPort;
					vessel.DimensionToStarboard = storedVessel.DimensionToStarboard;
					vessel.DimensionToStern = storedVessel.DimensionToStern;
					vessel.AreDimensionsUpdated = true;
				}

				if (vessel.ShipType == 0 && storedVessel.ShipType != 0)
				{
					vessel.ShipType = storedVessel.ShipType;
				}
			}
			else
			{
				// Name can be an empty string according to nmea specs. If it is empty, we simply set the name to mmsi number.
				if (vessel.Name == "")
				{
					vessel.Name = vessel.MMSI.ToString();
				}
			}
		}

		protected void RemoveOldVessels()
		{
			var vesselMaxAgeInMinutes = 5;
			var currentTime = DateTime.UtcNow;

			foreach (var vessel in StaticState.Vessels.Values)
			{
				// With the 60-second sweep, a vessel last heard at time t goes at the first sweep
				// after t plus 5 minutes, at most about t plus 6.
				if (vessel.DateTime.AddMinutes(vesselMaxAgeInMinutes) < currentTime)
				{
					StaticState.Vessels.TryRemove(vessel.MMSI, out _);
				}
			}
		}

		/// <summary>
		/// History, edges and guard-area checks run as separate tasks on the same vessel; the
		/// guard-area check needs a loaded project.
		/// </summary>
		protected virtual void MapEntityAuxiliaryMethods(Vessel vessel)
		{
			var tasks = new List<Task>
			{
				Task.Run(() => AddMapEntityHistory(vessel)),
				Task.Run(vessel.CalculateVesselEdges)
			};

			if (clientProjectService.ClientProjectUser?.Project is not null)
			{
				tasks.Add(Task.Run(() => UpdateGuardAreaDistance(ref vessel)));
			}

			Task.WhenAll(tasks).GetAwaiter().GetResult();
		}

		protected void AddMapEntityHistory(in Vessel vessel)
		{
			var ml = vessel;
			ml.AddVesselHistory(new VesselHistory
			{
				MMSI = vessel.MMSI,
				Latitude = vessel.Latitude,
				Longitude = vessel.Longitude,
				SpeedOverGround = vessel.SpeedOverGround,
				CreatedDate = vessel.DateTime,
				ModifiedDate = DateTime.UtcNow
			});
		}

		protected void UpdateGuardAreaDistance(ref Vessel vessel)
		{
			var ClientProjectUser = clientProjectService.ClientProjectUser;
			if (ClientProjectUser is not null)
			{
				var activeArea = ClientProjectUser.ActiveArea;
				if (activeArea is not null)
				{
					vessel.ActiveAreaDistanceBearing = Interactions.DistanceToActiveArea(activeArea.AreaGeometry, vessel.Longitude, vessel.Latitude, "N");
					vessel.GuardAreaCPA = WatchfulModels.Utilities.CPAFunctions.GuardAreaCPAFunctions.GetActiveAreaCPA(activeArea.AreaGeometry, vessel.Longitude, vessel.Latitude, vessel.ActiveAreaDistanceBearing.GetDistance(2), vessel.SpeedOverGround, vessel.CourseOverGround);
				}

				// The warning needs a GCPA within 1.0 and a nonzero CPA time; it clears only from
				// state 1, leaving state 2 untouched.
				double gCPAMinimum = 1.0;

				// CheckIf GCPA is under the minimum threshold, and if the vessel is already in warning.
				if (GuardAreaInteractions.GCPAWithinMinimum(ref vessel, gCPAMinimum) && vessel.AlarmState != (int)AlarmState.ALARM && vessel.GuardAreaCPA.Time != 0)
				{
					vessel.AlarmState = (int)AlarmState.ALARM;
				}
				// Check if GCPA is over the minimum threshold, and if the vessel is already on warning.
				else if (GuardAreaInteractions.GCPAOutsideMinimum(ref vessel, gCPAMinimum) && vessel.AlarmState == (int)AlarmState.ALARM)
				{
					vessel.AlarmState = (int)AlarmState.WARNING;
				}

				// Runs after the GCPA checks so being inside the restricted area sets state 2 over
				// any warning.
				CheckInsideRestrictedArea(ref vessel);
			}
		}

		protected void CheckInsideRestrictedArea(ref Vessel vessel)
		{
			if (!StaticState.RestrictedAreas.IsEmpty && GuardAreaInteractions.VesselInsidePolygon(StaticState.RestrictedAreas[1], vessel))
			{
				vessel.AlarmState = (int)AlarmState.GUARD_DANGER;
			}
			else if (vessel.AlarmState == (int)AlarmState.GUARD_DANGER)
			{
				vessel.AlarmState = (int)AlarmState.WARNING;
			}
		}
	}
}
