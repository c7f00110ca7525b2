/*
 * Builds a dependency-injection container with the map providers, map builders, local repositories
 * and event hubs as singletons, over a temporary local SQLite database and a fixed client project.
 * The constructor points XDG_DATA_HOME at a fresh temporary folder and clears the static vessel
 * list. Dispose clears that list again, restores the earlier XDG_DATA_HOME and deletes the folder.
 * SignIn sets a user and a client project and starts the own vessel. The static helpers read a
 * layer's features over the whole Web Mercator world and project longitude/latitude points.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.UI.Maui;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using WatchfulCore;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.EventHubs.PlaybackEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulMapsui.Providers;
using WatchfulMapsui.Providers.ProjectAreas;
using WatchfulMapsui.Providers.RestrictedAreas;
using WatchfulMapsui.Services;
using WatchfulModels;
using WatchfulModels.Settings;
using WatchfulTests.CoreIntake;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.Maps;

/// <summary>
/// The map side registered as MauiProgram registers it, on a temporary local database and a fixed
/// client project; the app-data folder (tile files) is a temporary folder while it lives.
/// </summary>
public sealed class MapApp : IDisposable
{
    private readonly ServiceProvider services;
    /// <summary>
    /// Read before the constructor changes it, so Dispose can put it back; a null value removes the
    /// variable again.
    /// </summary>
    private readonly string? dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    /// <summary>
    /// CreateTempSubdirectory adds a random suffix, so each app gets its own folder for tile files.
    /// </summary>
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("watchful-maps-").FullName;
    public TempLocalDatabase Database { get; } = new();
    public CoreIntakeHost.FixedClientProject ClientProject { get; } = new();
    /// <summary>The control the app shows its map on (it registers Mapsui's renderer).</summary>
    public MapControl Control { get; } = new();

    public MapApp()
    {
        // Set before the container is built, so any service that reads the app-data folder sees
        // the temporary one.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        // StaticState.Vessels is static, so clearing it keeps vessels left by an earlier app off
        // this map.
        StaticState.Vessels.Clear();
        // Only the configuration, the local database and the fixed client project are given as
        // instances; no cloud factory or sync service is registered.
        var collection = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(DefaultSettings.ListOfSettings!).Build())
            .AddSingleton<IDbContextFactory<LocalSqliteDbContext>>(Database)
            .AddSingleton<IClientProjectService>(ClientProject);
        // Each type is registered as a singleton of itself, so the providers and builders get
        // their dependencies from this list.
        foreach (var type in new[]
        {
            typeof(UserState), typeof(AppEventHub), typeof(DataStreamEventHub), typeof(PlaybackEventHub), typeof(LocalVesselHistoryRepository), typeof(LocalVesselsRepository),
            typeof(LocalFishingGearRepository), typeof(LocalLoggedVesselsRepository), typeof(LocalWildlifeRepository), typeof(LocalWeatherEventsRepository),
            typeof(LocalHealthSafetyEnvironmentEventRepository), typeof(LocalCommunicationsRepository), typeof(OwnVesselService),
            typeof(MapEntityFiltersService), typeof(SelectedWildlifeService), typeof(MapRefresher), typeof(WatchfulMapsui.MapBuilder), typeof(SnapshotMapBuilder),
            typeof(DailyProgressReportMapBuilder), typeof(GuardAreaDistanceProvider), typeof(RestrictedAreaLayerProvider), typeof(GuardAreaCPAProvider),
            typeof(VesselTrackProvider), typeof(PlaybackProvider), typeof(CPAProvider), typeof(ScaledVesselProvider), typeof(CourseOverGroundProvider),
            typeof(VesselHistoryProvider), typeof(VesselProvider), typeof(FishingGearProvider), typeof(OwnVesselProvider), typeof(InnerBufferZoneProvider),
            typeof(OuterBufferZoneProvider), typeof(BoundaryAreaProvider), typeof(SurveyLineProvider), typeof(CableProvider), typeof(CommunicationProvider),
            typeof(LoggedVesselProvider), typeof(ProjectPointsProvider), typeof(WildlifeProvider), typeof(WeatherEventProvider),
            typeof(HealthSafetyEnvironmentEventProvider),
        })
        {
            collection.AddSingleton(type);
        }
        // ValidateOnBuild makes a missing dependency throw here rather than at the first Get.
        services = collection.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
    }

    public T Get<T>() where T : notnull => services.GetRequiredService<T>();

    /// <summary>A signed-in user on client 1, project 42, with the own vessel started.</summary>
    public OwnVessel SignIn(uint mmsi = 235999999)
    {
        // An empty User is set directly; no sign-in request is made.
        Get<UserState>().User = new User();
        ClientProject.ClientProjectUser = new ClientProjectUser(1) { ClientId = 1, ProjectId = 42, Project = Reports.ReportSamples.Project() };
        // Start creates the OwnVessel that the next line reads back, and the null-forgiving
        // operator relies on that.
        Get<OwnVesselService>().Start(mmsi);
        return Get<OwnVesselService>().OwnVessel!;
    }

    /// <summary>The features a layer's data source gives for the whole world.</summary>
    public static List<IFeature> Features(ILayer layer)
    {
        // The full EPSG:3857 extent in metres, about ±20 037 508 on both axes.
        var world = new MRect(-20037508, -20037508, 20037508, 20037508);
        // 1000 is the resolution in metres per pixel, and .Result blocks on the async fetch; the
        // cast throws if the layer is not a Layer.
        return ((Layer)layer).DataSource!.GetFeaturesAsync(new FetchInfo(new MSection(world, 1000), "EPSG:3857")).Result.ToList();
    }

    /// <summary>
    /// Converts degrees to EPSG:3857 metres; for example (0, 0) stays (0, 0).
    /// </summary>
    public static MPoint Projected(double longitude, double latitude) => SphericalMercator.FromLonLat(new MPoint(longitude, latitude));

    public void Dispose()
    {
        // The vessels are cleared first, then the map and the container are disposed, and the
        // database after the container whose services use it; the folder is deleted last, after
        // XDG_DATA_HOME is restored.
        StaticState.Vessels.Clear();
        Control.Map.Dispose();
        services.Dispose();
        Database.Dispose();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        Directory.Delete(DataFolder, true);
    }
}
