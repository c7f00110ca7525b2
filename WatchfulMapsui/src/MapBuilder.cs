/*
 * Assembles the live operational map: base tiles, project and restricted areas, vessels and their
 * tracks, wildlife, events, communications, fishing gear, proximity overlays and callouts, each
 * layer built by its own builder from an injected provider. Create calls CreateLayers and adds a
 * zoom limit, while CreateLayers fixes the stacking order. Some providers feed more than one
 * layer: own vessel, vessel and fishing gear each back both a main layer and a callout layer. The
 * single MapEntityFiltersService and SelectedWildlifeService instances are shared by every builder
 * that receives them.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Styles;
using Mapsui.Tiling;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulMapsui.LayerBuilders;
using WatchfulMapsui.Providers;
using WatchfulMapsui.Providers.ProjectAreas;
using WatchfulMapsui.Providers.RestrictedAreas;
using WatchfulMapsui.Services;
using WatchfulMapsui.Extensions;
using WatchfulMapsui.LayerBuilders.ProjectAreas;
using WatchfulMapsui.LayerBuilders.RestrictedAreas;
using BruTile.Predefined;
using BoundaryAreaProvider = WatchfulMapsui.Providers.ProjectAreas.BoundaryAreaProvider;

namespace WatchfulMapsui;

public class MapBuilder
{
    /// <summary>
    /// Every dependency is kept for the life of this builder, so repeated CreateLayers calls hand
    /// the same provider instances to the layer builders.
    /// </summary>
    private readonly PlaybackProvider playbackProvider;
    private readonly RestrictedAreaLayerProvider restrictedAreaLayerProvider;
    private readonly GuardAreaCPAProvider guardAreaCPAProvider;
    private readonly VesselTrackProvider vesselTrackProvider;
    private readonly GuardAreaDistanceProvider guardAreaDistanceProvider;
    private readonly CourseOverGroundProvider courseOverGroundProvider;
    private readonly ScaledVesselProvider scaledVesselProvider;
    private readonly VesselHistoryProvider vesselHistoryProvider;
    private readonly CPAProvider cpaProvider;
    private readonly VesselProvider vesselProvider;
    private readonly FishingGearProvider fishingGearProvider;
    private readonly OwnVesselProvider ownVesselProvider;
    private readonly InnerBufferZoneProvider innerBufferZoneProvider;
    private readonly OuterBufferZoneProvider outerBufferZoneProvider;
    private readonly BoundaryAreaProvider boundariesProvider;
    private readonly SurveyLineProvider surveyLineProvider;
    private readonly CableProvider cableProvider;
    private readonly CommunicationProvider communicationProvider;
    private readonly LoggedVesselProvider loggedVesselProvider;
    private readonly WildlifeProvider wildlifeProvider;
    private readonly WeatherEventProvider weatherEventProvider;
    private readonly HealthSafetyEnvironmentEventProvider healthSafetyEnvironmentEventProvider;
    private readonly ProjectPointsProvider projectPointsProvider;
    private readonly MapEntityFiltersService mapEntityFiltersService;
    private readonly SelectedWildlifeService selectedWildlifeService;
    private readonly ILogger<MapBuilder> logger;

    /// <summary>
    /// Parameter order differs from field order (selectedWildlifeService comes before
    /// mapEntityFiltersService); each argument is stored as given, with no null checks.
    /// </summary>
    public MapBuilder(PlaybackProvider playbackProvider, RestrictedAreaLayerProvider restrictedAreaLayerProvider, GuardAreaCPAProvider guardAreaCPAProvider, VesselTrackProvider vesselTrackProvider,
        GuardAreaDistanceProvider guardAreaDistanceProvider, CourseOverGroundProvider courseOverGroundProvider, ScaledVesselProvider scaledVesselProvider,
        VesselHistoryProvider vesselHistoryProvider, CPAProvider cpaProvider, VesselProvider vesselProvider, FishingGearProvider fishingGearProvider,
        OwnVesselProvider ownVesselProvider, InnerBufferZoneProvider innerBufferZoneProvider, OuterBufferZoneProvider outerBufferZoneProvider, BoundaryAreaProvider boundariesProvider,
        SurveyLineProvider surveyLineProvider, CableProvider cableProvider, CommunicationProvider communicationProvider, LoggedVesselProvider loggedVesselProvider, WildlifeProvider wildlifeProvider,
        WeatherEventProvider weatherEventProvider, HealthSafetyEnvironmentEventProvider healthSafetyEnvironmentEventProvider, ProjectPointsProvider projectPointsProvider, SelectedWildlifeService selectedWildlifeService, MapEntityFiltersService mapEntityFiltersService, ILogger<MapBuilder> logger)
    {
        this.playbackProvider = playbackProvider;
        this.restrictedAreaLayerProvider = restrictedAreaLayerProvider;
        this.guardAreaCPAProvider = guardAreaCPAProvider;
        this.vesselTrackProvider = vesselTrackProvider;
        this.guardAreaDistanceProvider = guardAreaDistanceProvider;
        this.courseOverGroundProvider = courseOverGroundProvider;
        this.scaledVesselProvider = scaledVesselProvider;
        this.vesselHistoryProvider = vesselHistoryProvider;
        this.cpaProvider = cpaProvider;
        this.vesselProvider = vesselProvider;
        this.fishingGearProvider = fishingGearProvider;
        this.ownVesselProvider = ownVesselProvider;
        this.innerBufferZoneProvider = innerBufferZoneProvider;
        this.outerBufferZoneProvider = outerBufferZoneProvider;
        this.boundariesProvider = boundariesProvider;
        this.surveyLineProvider = surveyLineProvider;
        this.cableProvider = cableProvider;
        this.communicationProvider = communicationProvider;
        this.loggedVesselProvider = loggedVesselProvider;
        this.wildlifeProvider = wildlifeProvider;
        this.weatherEventProvider = weatherEventProvider;
        this.healthSafetyEnvironmentEventProvider = healthSafetyEnvironmentEventProvider;
        this.projectPointsProvider = projectPointsProvider;
        this.mapEntityFiltersService = mapEntityFiltersService;
        this.selectedWildlifeService = selectedWildlifeService;
        this.logger = logger;
    }

    public Map Create()
    {
        var layers = CreateLayers();
        
        // OverrideZoomBounds is set to the minimum and maximum resolutions of BruTile's global
        // spherical-mercator tile schema, which holds zooming to the range those standard tile
        // levels cover. The snapshot and daily report builders set no such limit.
        var map = new Map   //final map with layers
        {
            Layers = { layers.ToArray() },
            Navigator =
            {
                OverrideZoomBounds = new GlobalSphericalMercator().GetMinMaxResolutions()
            }
        };
        return map;
    }

    /// <summary>
    /// Returns the layers in drawing order, bottom first, so each later layer draws over the ones
    /// before it.
    /// </summary>
    public IEnumerable<ILayer> CreateLayers()
    {
        var layers = new List<ILayer>();

        var fileBasedTileLayers = TileLayerBuilder.CreateFromFilesInApplicationDataFolder(logger);
        // This is true only when no tile files were found. Enable then switches on the online
        // OpenStreetMap base as a fallback, while the layer is added in either case.
        var hasTileLayerInApplicationDataFolder = !fileBasedTileLayers.Any();
        layers.Add(OpenStreetMap.CreateTileLayer().Enable(hasTileLayerInApplicationDataFolder));
        
        // Local tile layers follow OpenStreetMap, so they draw above it.
        foreach (var fileBasedTileLayer in fileBasedTileLayers)
        {
            layers.Add(fileBasedTileLayer);
        }

        layers.Add(OuterBufferZoneLayerBuilder.Create(outerBufferZoneProvider));
        layers.Add(InnerBufferZoneLayerBuilder.Create(innerBufferZoneProvider));

        // Here the OpenSeaMap overlay follows the same flag as OpenStreetMap, so when local tiles
        // exist, both online layers are handed false.
        layers.Add(OpenSeaMapLayerBuilder.CreateTileLayer().Enable(hasTileLayerInApplicationDataFolder));

        layers.Add(RestrictedAreaLayerBuilder.Create(restrictedAreaLayerProvider));
        layers.Add(BoundaryAreaLayerBuilder.Create(boundariesProvider));
        layers.Add(SurveyLineBuilder.Create(surveyLineProvider));
        layers.Add(CableLayerBuilder.Create(cableProvider));
        layers.Add(ProjectPointsBuilder.Create(projectPointsProvider));

        // Scaled vessel shapes go below the track, own vessel and vessel layers.
        layers.Add(ScaledVesselLayerBuilder.Create(scaledVesselProvider));

        layers.Add(VesselTrackLayerBuilder.Create(vesselTrackProvider));
        layers.Add(OwnVesselLayerBuilder.Create(ownVesselProvider));
        layers.Add(VesselLayerBuilder.Create(vesselProvider));
        layers.Add(VesselHistoryLayerBuilder.Create(vesselHistoryProvider));
        // From here on, the builders that take MapEntityFiltersService share one instance, so a
        // filter change reaches logged vessels, wildlife, weather, health-safety-environment
        // events, communications and fishing gear together.
        layers.Add(LoggedVesselLayerBuilder.Create(loggedVesselProvider, mapEntityFiltersService));
        layers.Add(WildlifeLayerBuilder.Create(wildlifeProvider, selectedWildlifeService, mapEntityFiltersService));
        layers.Add(WeatherEventLayerBuilder.Create(weatherEventProvider, mapEntityFiltersService));
        layers.Add(HealthSafetyEnvironmentEventLayerBuilder.Create(healthSafetyEnvironmentEventProvider, mapEntityFiltersService));

        layers.Add(CommunicationLayerBuilder.Create(communicationProvider, mapEntityFiltersService));

        // True is passed here, while the daily progress report builder passes false to the same
        // builder.
        layers.Add(FishingGearLayerBuilder.Create(fishingGearProvider, mapEntityFiltersService, true));
        
        // The CPA, guard-area, course-over-ground and playback layers come after the entity
        // layers, so they draw above vessels and gear.
        layers.Add(CPALayerBuilder.Create(cpaProvider));
        layers.Add(GuardAreaDistanceLayerBuilder.Create(guardAreaDistanceProvider));
        layers.Add(GuardAreaCPALayerBuilder.Create(guardAreaCPAProvider));
        layers.Add(CourseOverGroundLayerBuilder.Create(courseOverGroundProvider));
        layers.Add(PlaybackLayerBuilder.Create(playbackProvider));

        // Callout layers are added last so they draw over every other layer. Each one reuses a
        // provider that already backs a main layer, so a callout and its symbol read the same
        // data.
        layers.Add(CalloutLayerBuilder.Create(ownVesselProvider, "Own Vessel Callout"));
        
        layers.Add(CalloutLayerBuilder.Create(vesselProvider, "Vessel Callouts"));
        
        layers.Add(CalloutLayerBuilder.Create(fishingGearProvider, "Fishing Gear Callouts"));
        

        return layers;
    }  
}
