using System.Threading.Tasks;
using WatchfulModels;
using WatchfulModels.Interfaces;
using WatchfulModels.Wildlife;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    /// <summary>
    /// Builds the map's list of logged entities from one repository per kind. All kinds are
    /// filtered by the same time range, client and project.
    /// </summary>
    public class LocalMapEntitiesRepository
    {
        private readonly LocalWildlifeRepository localWildlifeRepository;
        private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
        private readonly LocalCommunicationsRepository localCommunicationsRepository;
        private readonly LocalWeatherEventsRepository localWeatherEventsRepository;
        private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;
        private readonly LocalFishingGearRepository localFishingGearRepository;

        public LocalMapEntitiesRepository(LocalWildlifeRepository localWildlifeRepository,
                                          LocalLoggedVesselsRepository localLoggedVesselsRepository,
                                          LocalCommunicationsRepository localCommunicationsRepository,
                                          LocalWeatherEventsRepository localWeatherEventsRepository,
                                          LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository,
                                          LocalFishingGearRepository localFishingGearRepository)
        {
            this.localWildlifeRepository = localWildlifeRepository;
            this.localLoggedVesselsRepository = localLoggedVesselsRepository;
            this.localCommunicationsRepository = localCommunicationsRepository;
            this.localWeatherEventsRepository = localWeatherEventsRepository;
            this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
            this.localFishingGearRepository = localFishingGearRepository;
        }

        /// <summary>
        /// Results are appended in a fixed order: wildlife, fishing gear, vessels, communications,
        /// weather, then safety events. The list is not sorted by time. Only DateTimeKind.Local
        /// converts the times; any other value leaves them as stored.
        /// </summary>
        public List<IMapEntity> GetMapEntityList(DateTime startDate, DateTime endDate, int clientId, int projectId, uint ownVesselMmsi, DateTimeKind dateTimeKind = DateTimeKind.Utc)
        {
            var mapEntityList = new List<IMapEntity>();

            // getDeleted is false for every kind, so soft-deleted entries stay off the map.
            mapEntityList.AddRange(localWildlifeRepository.GetEntityList(startDate, endDate, clientId, projectId, getDeleted: false));
            mapEntityList.AddRange(localFishingGearRepository.GetEntityList(startDate, endDate, clientId, projectId, getDeleted: false));
            // ownVesselMmsi goes only to the vessel-based kinds; wildlife and fishing gear do not
            // take it.
            mapEntityList.AddRange(localLoggedVesselsRepository.GetEntityList(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(localCommunicationsRepository.GetEntityList(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(localWeatherEventsRepository.GetEntityList(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(localHealthSafetyEnvironmentEventRepository.GetEntityList(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));

            // Stored times are treated as UTC. SpecifyKind relabels without shifting and
            // ToLocalTime then shifts, so 12:00 stored becomes 14:00 on a UTC+2 machine. The
            // returned items are changed in place.
            if (dateTimeKind == DateTimeKind.Local)
            {
                foreach (var item in mapEntityList)
                {
                    item.DateTime = DateTime.SpecifyKind(item.DateTime, DateTimeKind.Utc).ToLocalTime();
                }
            }

            return mapEntityList;
        }

        public async Task<List<IMapEntity>> GetEntityListAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, uint ownVesselMmsi, DateTimeKind dateTimeKind = DateTimeKind.Utc)
        {
            var mapEntityList = new List<IMapEntity>();

            // Same order and filters as the synchronous version. Each query is awaited before the
            // next one starts, not in parallel.
            mapEntityList.AddRange(await localWildlifeRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, getDeleted: false));
            mapEntityList.AddRange(await localFishingGearRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, getDeleted: false));
            mapEntityList.AddRange(await localLoggedVesselsRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(await localCommunicationsRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(await localWeatherEventsRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));
            mapEntityList.AddRange(await localHealthSafetyEnvironmentEventRepository.GetEntityListAsync(startDate, endDate, clientId, projectId, ownVesselMmsi, getDeleted: false));

            if (dateTimeKind == DateTimeKind.Local)
            {
                foreach (var item in mapEntityList)
                {
                    item.DateTime = DateTime.SpecifyKind(item.DateTime, DateTimeKind.Utc).ToLocalTime();
                }
            }

            return mapEntityList;
        }
    }
}
