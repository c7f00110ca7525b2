/*
 * Builds a map with only base tiles, the sea-mark overlay and fixed project areas: buffer zones,
 * restricted areas, boundaries, survey lines, cables and project points. It has no vessel,
 * wildlife or fishing gear layers. Create wraps the result of CreateLayers in a Map with no zoom
 * limit, and the order of the layer list sets the drawing order, bottom first.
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

public class SnapshotMapBuilder
{
    private readonly InnerBufferZoneProvider innerBufferZoneProvider;
    private readonly OuterBufferZoneProvider outerBufferZoneProvider;
    private readonly BoundaryAreaProvider boundariesProvider;
    private readonly RestrictedAreaLayerProvider restrictedAreaLayerProvider;
    private readonly SurveyLineProvider surveyLineProvider;
    private readonly CableProvider cableProvider;
    private readonly ProjectPointsProvider projectPointsProvider;
    private readonly ILogger<SnapshotMapBuilder> logger;
        
    /// <summary>
    /// No filter or selection services are taken, because none of the layers built here use them.
    /// </summary>
    public SnapshotMapBuilder(InnerBufferZoneProvider innerBufferZoneProvider, OuterBufferZoneProvider outerBufferZoneProvider,
        BoundaryAreaProvider boundariesProvider, RestrictedAreaLayerProvider restrictedAreaLayerProvider, SurveyLineProvider surveyLineProvider,
        CableProvider cableProvider, ProjectPointsProvider projectPointsProvider, ILogger<SnapshotMapBuilder> logger)
    {
        this.innerBufferZoneProvider = innerBufferZoneProvider;
        this.outerBufferZoneProvider = outerBufferZoneProvider;
        this.boundariesProvider = boundariesProvider;
        this.restrictedAreaLayerProvider = restrictedAreaLayerProvider;
        this.surveyLineProvider = surveyLineProvider;
        this.cableProvider = cableProvider;
        this.projectPointsProvider = projectPointsProvider;
        this.logger = logger;
    }
    
    public Map Create()
    {
        var layers = CreateLayers();

        var map = new Map //final map with layers
        {
            Layers = { layers.ToArray() },
        };
        return map;
    }

    public IEnumerable<ILayer> CreateLayers()
    {
        var layers = new List<ILayer>();

        var fileBasedTileLayers = TileLayerBuilder.CreateFromFilesInApplicationDataFolder(logger);
        // This is true only when no tile files were found, so Enable turns on OpenStreetMap as a
        // fallback base; the layer is added in either case.
        var hasTileLayerInApplicationDataFolder = !fileBasedTileLayers.Any();
        layers.Add(OpenStreetMap.CreateTileLayer().Enable(hasTileLayerInApplicationDataFolder));
        
        // Local tile layers follow OpenStreetMap, so they draw above it.
        foreach (var fileBasedTileLayer in fileBasedTileLayers)
        {
            layers.Add(fileBasedTileLayer);
        }
      
        // Here the OpenSeaMap overlay comes before the buffer zones, so they draw over it; the
        // other two builders add it after them. It is not passed through Enable, so local tiles do
        // not affect it.
        layers.Add(OpenSeaMapLayerBuilder.CreateTileLayer());
        
        layers.Add(OuterBufferZoneLayerBuilder.Create(outerBufferZoneProvider));
        layers.Add(InnerBufferZoneLayerBuilder.Create(innerBufferZoneProvider));

        // Restricted areas, boundaries, survey lines, cables and project points follow in the same
        // order as in the other two builders.
        layers.Add(RestrictedAreaLayerBuilder.Create(restrictedAreaLayerProvider));
        layers.Add(BoundaryAreaLayerBuilder.Create(boundariesProvider));
        layers.Add(SurveyLineBuilder.Create(surveyLineProvider));
        layers.Add(CableLayerBuilder.Create(cableProvider));
        layers.Add(ProjectPointsBuilder.Create(projectPointsProvider));
        return layers;
    }
}
