/*
 * Extends the base vessel processing so each vessel other than our own also gets its CPA against
 * our own vessel. The override runs history, edge, guard-area and CPA work as parallel tasks on
 * the same vessel and blocks until all finish, so the base AddVessel and
 * GeneratePositionalDataAndSave save a fully updated vessel.
 */
using WatchfulModels;
using WatchfulModels.Utilities;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Extensions;
using WatchfulCore.Sounds;
using WatchfulLocalSqliteDatabase.Repositories;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace WatchfulCore.Services
{
	public abstract class NmeaEntitiesCpaCalculationService : NmeaEntitiesBaseService
	{
		protected readonly OwnVesselService ownVesselService;

		public NmeaEntitiesCpaCalculationService(
			AppEventHub appEventHub,
			LocalVesselsRepository localVesselsRepository,
			OwnVesselService ownVesselService,
			IClientProjectService clientProjectService,
			IConfiguration configuration,
			ILogger logger)
			: base(appEventHub, localVesselsRepository, clientProjectService, configuration, logger)
		{
			this.ownVesselService = ownVesselService;
		}

		protected override void MapEntityAuxiliaryMethods(Vessel vessel)
		{
			var tasks = new List<Task>
			{
				Task.Run(() => AddMapEntityHistory(vessel)),
				Task.Run(vessel.CalculateVesselEdges)
			};

			if (clientProjectService.ClientProjectUser?.Project is not null)
			{
				tasks.Add(Task.Run(() => { UpdateGuardAreaDistance(ref vessel); }));
			}

			// Read once, so the null check and the CPA task use the same own-vessel snapshot.
			var ownVessel = ownVesselService.OwnVessel;
			// Skip CPA when our own vessel is unknown, and for our own vessel itself.
			if (ownVessel is not null && !vessel.IsOwnVessel)
			{
				tasks.Add(Task.Run(() => UpdateCPA(vessel, ownVessel)));
			}

			// Blocking wait: callers save the vessel right after this returns.
			Task.WhenAll(tasks).GetAwaiter().GetResult();
		}

		protected void UpdateCPA(Vessel vessel, OwnVessel ownVessel)
		{
			vessel.VesselCPA = WatchfulModels.Utilities.CPAFunctions.TargetVesselCPAFunctions.GetVesselCPA(ownVessel, vessel);
		}
	}
}
