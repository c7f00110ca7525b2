/*
 * Gathers locally stored records for a date range, client and project, and turns them into either
 * a Mapsui map or a finished report stream. Both report methods follow the same sequence. They
 * query each local repository one after another, build a map from fishing gear, wildlife and
 * logged vessels, and optionally render that map to an image. They then fetch a logo and hand
 * everything to a report builder. The two differ only in that final builder: one calls the PDF
 * daily report builder and the other the EXCEL builder.
 */
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Logging;
using Mapsui.Projections;
using Mapsui.Rendering.Skia;
using Mapsui.Styles;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.PlatformConfiguration;
using SkiaSharp;
using Swordfish.NET.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Wildlife;

namespace WatchfulAppMaui.Services
{
    /// <summary>
    /// Keeps no results between calls, so every method queries the repositories again.
    /// </summary>
    public class ReportsService
    {
        /// <summary>
        /// These seven local repositories are the only data sources, and each method awaits its
        /// queries one at a time in a fixed order.
        /// </summary>
        private readonly LocalVesselHistoryRepository localVesselHistoryRepository;
        private readonly LocalFishingGearRepository localFishingGearRepository;
        private readonly LocalWeatherEventsRepository localWeatherEventsRepository;
        private readonly LocalWildlifeRepository localWildlifeRepository;
        private readonly LocalLoggedVesselsRepository localLoggedVesselsRepository;
        private readonly LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository;
        private readonly LocalCommunicationsRepository localCommunicationsRepository;
        private readonly DailyProgressReportMapBuilder dailyProgressReportMapBuilder;
        private readonly IClientProjectService clientProjectService;
        private readonly OwnVesselService ownVesselService;
        private readonly ILogger<ReportsService> logger;

        /// <summary>
        /// All collaborators are supplied from outside and stored unchanged, with no null checks,
        /// so a missing one only shows up when a method uses it.
        /// </summary>
        public ReportsService(LocalVesselHistoryRepository localVesselHistoryRepository,
                              LocalFishingGearRepository localFishingGearRepository,
                              LocalWeatherEventsRepository localWeatherEventsRepository,
                              LocalWildlifeRepository localWildlifeRepository,
                              LocalLoggedVesselsRepository localLoggedVesselsRepository,
                              LocalHealthSafetyEnvironmentEventRepository localHealthSafetyEnvironmentEventRepository,
                              LocalCommunicationsRepository localCommunicationsRepository,
                              DailyProgressReportMapBuilder dailyProgressReportMapBuilder,
                              IClientProjectService clientProjectService,
                              OwnVesselService ownVesselService,
                              ILogger<ReportsService> logger)
        {
            this.localVesselHistoryRepository = localVesselHistoryRepository;
            this.localFishingGearRepository = localFishingGearRepository;
            this.localWeatherEventsRepository = localWeatherEventsRepository;
            this.localWildlifeRepository = localWildlifeRepository;
            this.localLoggedVesselsRepository = localLoggedVesselsRepository;
            this.localHealthSafetyEnvironmentEventRepository = localHealthSafetyEnvironmentEventRepository;
            this.localCommunicationsRepository = localCommunicationsRepository;
            this.dailyProgressReportMapBuilder = dailyProgressReportMapBuilder;
            this.clientProjectService = clientProjectService;
            this.ownVesselService = ownVesselService;
            this.logger = logger;
        }

        /// <summary>
        /// Builds only the map, without any report, using the same map builder as the report
        /// methods.
        /// </summary>
        public async Task<Map> CreateMap(DateTime fromDate, DateTime toDate, int clientId, int projectId, uint loggedByMMSI)
        {
            // This fishing gear query passes no MMSI and a final flag of false, whereas the report
            // methods pass loggedByMMSI and true.
            var items = await localFishingGearRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, false);
            var wildlife = await localWildlifeRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, false);
            // Logged vessels are narrowed by loggedByMMSI here just as in the reports, while the
            // wildlife query above takes no MMSI argument.
            var loggedVessels = await localLoggedVesselsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            return dailyProgressReportMapBuilder.Create(items, wildlife, loggedVessels);
        }

        /// <summary>
        /// Returns the daily progress report as a PDF stream. Only fromDate reaches the PDF
        /// builder; toDate just bounds the queries.
        /// </summary>
        public async Task<MemoryStream> GenerateDailyProgressReport(DateTime fromDate, DateTime toDate, int clientId, int projectId, string token, uint loggedByMMSI, string vesselName, string projectName, bool IncludeMapImage, MRect mapExtent, IActivatableArea activeArea)
        {
            // Vessel history is the one query limited by dates alone, with no client, project or
            // MMSI argument.
            var vesselHistory = await localVesselHistoryRepository.GetReportVessels(fromDate, toDate);
            var fishingGear = await localFishingGearRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, true);
            var weatherEvent = await localWeatherEventsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var wildlife = await localWildlifeRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, false);
            var loggedVessels = await localLoggedVesselsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var healthEvents = await localHealthSafetyEnvironmentEventRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var communications = await localCommunicationsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);

            // The map is built from the same three lists that go into the report, so the map image
            // and the report's tables draw on one set of records.
            var map = dailyProgressReportMapBuilder.Create(fishingGear, wildlife, loggedVessels);

            // Rendering happens only when IncludeMapImage is true; otherwise null is passed on and
            // the builder gets no image. mapExtent goes to the renderer along with the fixed 1200
            // by 1200 size.
            WatchfulCore.Reports.PDF.MapImage? mapImage = IncludeMapImage ? await WatchfulMapsui.MapImageGenerator.Create(map, mapExtent, 1200, 1200, 2f) : null;

            // The logo is fetched afresh on every call, using the client, the token and the
            // logging MMSI.
            byte[] Logo = await WatchfulCore.Reports.Logos.LogoFetcher.GetLogo(logger, clientId, token, loggedByMMSI);
            // When no own vessel is known, the report receives an empty string as the MMSI rather
            // than null.
            string mmsi = ownVesselService.OwnVessel?.MMSI.ToString() ?? "";

            // The builder's stream is returned directly, so the caller owns it and must dispose of
            // it.
            return WatchfulCore.Reports.PDF.CreateDailyReport(fromDate, communications, vesselHistory, fishingGear, weatherEvent, wildlife, healthEvents, communications, new List<ARPAVessel>(), loggedVessels, mapImage, Logo, mmsi, vesselName, projectName, activeArea, logger);
        }

        /// <summary>
        /// Repeats the steps of GenerateDailyProgressReport up to the final call, so a change to
        /// the queries or map settings there usually has to be repeated here.
        /// </summary>
        public async Task<MemoryStream> GenerateXMLDailyProgressReport(DateTime fromDate, DateTime toDate, int clientId, int projectId, string token, uint loggedByMMSI, string vesselName, string projectName, bool IncludeMapImage, MRect mapExtent, IActivatableArea activeArea)
        {
            var vesselHistory = await localVesselHistoryRepository.GetReportVessels(fromDate, toDate);
            var fishingGear = await localFishingGearRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, true);
            var weatherEvent = await localWeatherEventsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var wildlife = await localWildlifeRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, false);
            var loggedVessels = await localLoggedVesselsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var healthEvents = await localHealthSafetyEnvironmentEventRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);
            var communications = await localCommunicationsRepository.GetEntityListAsync(fromDate, toDate, clientId, projectId, loggedByMMSI, false);

            // As in the PDF path, this map exists only to feed the optional image and is never
            // returned.
            var map = dailyProgressReportMapBuilder.Create(fishingGear, wildlife, loggedVessels);

            WatchfulCore.Reports.PDF.MapImage? mapImage = IncludeMapImage ? await WatchfulMapsui.MapImageGenerator.Create(map, mapExtent, 1200, 1200, 2f) : null;

            byte[] Logo = await WatchfulCore.Reports.Logos.LogoFetcher.GetLogo(logger, clientId, token, loggedByMMSI);
            string mmsi = ownVesselService.OwnVessel?.MMSI.ToString() ?? "";

            // This is the only step that differs from the PDF path: the same arguments go to the
            // EXCEL builder, and its stream is returned.
            return WatchfulCore.Reports.EXCEL.CreateEXCEL(fromDate, communications, vesselHistory, fishingGear, weatherEvent, wildlife, healthEvents, communications, new List<ARPAVessel>(), loggedVessels, mapImage, Logo, mmsi, vesselName, projectName, activeArea, logger);
        }
    }
}
