/*
 * Builds a Mapsui map for a daily progress report. It lays fishing gear, wildlife and logged
 * vessel records passed in by the caller over base tiles and project-area layers. Create hands off
 * to CreateLayers and wraps the result in a Map. CreateLayers reads the injected providers for the
 * fixed areas and turns the caller's three collections into in-memory feature providers through
 * ToMemoryProvider.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Tiling;
using Microsoft.Extensions.Logging;
using WatchfulCore.Services;
using WatchfulMapsui.Extensions;
using WatchfulMapsui.Features;
using WatchfulMapsui.LayerBuilders;
using WatchfulMapsui.LayerBuilders.ProjectAreas;
using WatchfulMapsui.LayerBuilders.RestrictedAreas;
using WatchfulMapsui.Providers.ProjectAreas;
using WatchfulMapsui.Providers.RestrictedAreas;
using WatchfulMapsui.Services;
using BoundaryAreaProvider = WatchfulMapsui.Providers.ProjectAreas.BoundaryAreaProvider;

namespace WatchfulMapsui;

public class DailyProgressReportMapBuilder
{
    private readonly InnerBufferZoneProvider innerBufferZoneProvider;
    private readonly OuterBufferZoneProvider outerBufferZoneProvider;
    private readonly BoundaryAreaProvider boundariesProvider;
    private readonly RestrictedAreaLayerProvider restrictedAreaLayerProvider;
    private readonly SurveyLineProvider surveyLineProvider;
    private readonly CableProvider cableProvider;
    private readonly ProjectPointsProvider projectPointsProvider;
    private readonly MapEntityFiltersService mapEntityFiltersService;

    private readonly SelectedWildlifeService selectedWildlifeService;
    private readonly ILogger<DailyProgressReportMapBuilder> logger;

    public DailyProgressReportMapBuilder(InnerBufferZoneProvider innerBufferZoneProvider, OuterBufferZoneProvider outerBufferZoneProvider,
        BoundaryAreaProvider boundariesProvider, RestrictedAreaLayerProvider restrictedAreaLayerProvider, SurveyLineProvider surveyLineProvider,
        CableProvider cableProvider, ProjectPointsProvider projectPointsProvider, MapEntityFiltersService mapEntityFiltersService, SelectedWildlifeService selectedWildlifeService, ILogger<DailyProgressReportMapBuilder> logger)
    {
        this.innerBufferZoneProvider = innerBufferZoneProvider;
        this.outerBufferZoneProvider = outerBufferZoneProvider;
        this.boundariesProvider = boundariesProvider;
        this.restrictedAreaLayerProvider = restrictedAreaLayerProvider;
        this.surveyLineProvider = surveyLineProvider;
        this.cableProvider = cableProvider;
        this.projectPointsProvider = projectPointsProvider;
        this.mapEntityFiltersService = mapEntityFiltersService;
        this.selectedWildlifeService = selectedWildlifeService;
        this.logger = logger;
    }
    /// <summary>
    /// The Map keeps the order of the list from CreateLayers, so later layers draw over earlier
    /// ones; unlike MapBuilder, no zoom limit is set.
    /// </summary>
    public Map Create(IEnumerable<WatchfulModels.FishingGear> fishingGear, IEnumerable<WatchfulModels.Wildlife.Wildlife> wildlife, IEnumerable<WatchfulModels.LoggedVessel> loggdVessels)
    {
        var layers = CreateLayers(fishingGear, wildlife, loggdVessels);
        return new Map   //final map with layers
        {
            Layers = { layers.ToArray() },
        };        
    }

    /// <summary>
    /// The returned list is in drawing order, bottom first: base tiles, buffer zones, the sea-mark
    /// overlay, project areas, and then the report records on top.
    /// </summary>
    public IEnumerable<ILayer> CreateLayers(IEnumerable<WatchfulModels.FishingGear> fishingGear, IEnumerable<WatchfulModels.Wildlife.Wildlife> wildlife, IEnumerable<WatchfulModels.LoggedVessel> loggedVessels)
    {
        var layers = new List<ILayer>();

        var fileBasedTileLayers = TileLayerBuilder.CreateFromFilesInApplicationDataFolder(logger);
        // This is true only when no tile files were found. The OpenStreetMap layer is still added
        // in every case, but Enable receives true only then, so the online base map acts as a
        // fallback when local tiles are absent.
        var hasTileLayerInApplicationDataFolder = !fileBasedTileLayers.Any();
        layers.Add(OpenStreetMap.CreateTileLayer().Enable(hasTileLayerInApplicationDataFolder));

        // Local tile layers are added after OpenStreetMap, so they draw above it.
        foreach( var fileBasedTileLayer in fileBasedTileLayers)
        {
            layers.Add(fileBasedTileLayer);
        }

        layers.Add(OuterBufferZoneLayerBuilder.Create(outerBufferZoneProvider));
        layers.Add(InnerBufferZoneLayerBuilder.Create(innerBufferZoneProvider));

        // Unlike in MapBuilder, the OpenSeaMap overlay is not passed through Enable here, so the
        // presence of local tiles does not affect it.
        layers.Add(OpenSeaMapLayerBuilder.CreateTileLayer());

        layers.Add(RestrictedAreaLayerBuilder.Create(restrictedAreaLayerProvider));
        layers.Add(BoundaryAreaLayerBuilder.Create(boundariesProvider));
        layers.Add(SurveyLineBuilder.Create(surveyLineProvider));
        layers.Add(CableLayerBuilder.Create(cableProvider));
        layers.Add(ProjectPointsBuilder.Create(projectPointsProvider));

        // Gear marked Deleted is dropped before wrapping. The last argument is false here, where
        // MapBuilder passes true to the same builder.
        layers.Add(FishingGearLayerBuilder.Create(ToMemoryProvider(fishingGear.Where(f => !f.Deleted).Select(f => new FishingGearFeature(f))), mapEntityFiltersService, false));
        // Wildlife and logged vessels are not filtered; each record becomes one feature.
        layers.Add(WildlifeLayerBuilder.Create(ToMemoryProvider(wildlife.Select(f => new WildlifeFeature(f))), selectedWildlifeService, mapEntityFiltersService));
        layers.Add(LoggedVesselLayerBuilder.Create(ToMemoryProvider(loggedVessels.Select(f => new LoggedVesselFeature(f))), mapEntityFiltersService));

        return layers;
    }

    /// <summary>
    /// The features are placed in a MemoryProvider tagged EPSG:4326 (WGS 84 longitude/latitude),
    /// which is wrapped in a ProjectingProvider tagged EPSG:3857. Their coordinates are therefore
    /// read as degrees and projected to spherical mercator, the projection of the OpenStreetMap
    /// tiles.
    /// </summary>
    private static ProjectingProvider ToMemoryProvider(IEnumerable<IFeature> features)
    {
        return new ProjectingProvider(new MemoryProvider(features) { CRS = "EPSG:4326" }) { CRS = "EPSG:3857" };
    }
}
