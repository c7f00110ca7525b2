/*
 * Builds the MAUI app by setting up the host (app class, community toolkit, SkiaSharp, fonts,
 * logging) and then registering the app's services in one dependency injection container before
 * calling Build. Most registrations are singletons, so each is created on first resolve and shared
 * from then on. This covers local SQLite and cloud Postgres repositories, event hubs, sync
 * services, map providers, pages, view models and popups. Three helper extension methods register
 * map providers, short-lived pages and view models, and popup pairs, and they must run before
 * Build.
 */
using CommunityToolkit.Maui;
using Mapsui.UI.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SkiaSharp.Views.Maui.Controls.Hosting;
using WatchfulAppMaui.Configurations;
using WatchfulAppMaui.CustomContentView.MapPopups.Communication;
using WatchfulAppMaui.CustomContentView.MapPopups.FishingGear;
using WatchfulAppMaui.CustomContentView.MapPopups.HealthSafetyEnvironmentEvent;
using WatchfulAppMaui.CustomContentView.MapPopups.LoggedVessel;
using WatchfulAppMaui.CustomContentView.MapPopups.Vessels;
using WatchfulAppMaui.CustomContentView.MapPopups.WeatherEvent;
using WatchfulAppMaui.CustomContentView.MapPopups.Wildlife;
using WatchfulAppMaui.Services;
using WatchfulAppMaui.Views;
using WatchfulCore;
using WatchfulCore.Cloud;
using WatchfulCore.Cloud.Download.Services;
using WatchfulCore.Cloud.SyncServices;
using WatchfulCore.DataInput;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.EventHubs.PlaybackEvents;
using WatchfulCore.ProjectAreas;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulLocalSqliteDatabase;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulCore.Services;
using WatchfulMapsui;
using WatchfulMapsui.Providers;
using WatchfulMapsui.Providers.ProjectAreas;
using WatchfulMapsui.Providers.RestrictedAreas;
using WatchfulMapsui.Services;
using WatchfulModels.Utilities;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.ViewModels.DashboardPanelViewModels;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulAppMaui.Logging;
using WatchfulCloudPostgresDatabase;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulAppMaui.BindingConverters;

namespace WatchfulAppMaui;

/// <summary>
/// Static so that its methods can be extension methods on MauiAppBuilder.
/// </summary>
public static class MauiProgram
{
    /// <summary>
    /// Instances are created lazily when first requested, so the order of registrations here does
    /// not decide construction order. When one service type is registered more than once, resolving
    /// a single instance of it gets the last registration.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        // Static map setting placed before any container work, so it is already in effect when any
        // map control is later created.
        MapControl.UseGPU = false;

        // Every registration below goes into this builder's service collection, which becomes
        // fixed once Build runs.
        MauiAppBuilder builder = MauiApp.CreateBuilder();
        // Hosting setup is chained first; service registrations follow as separate statements on
        // the same builder.
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseSkiaSharp()
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias that XAML uses as FontFamily; the first is the
                // bundled font file name.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
            });

        // Debug output plus the project's observable sink; the ObservableLog and ObservableLogger
        // singletons registered further down give the rest of the app one shared instance of each.
        builder.Logging.Services.AddLogging(configure =>
        {
            configure.AddDebug();
            configure.AddObservableLogger();
        });

        // One AppViewModel for the whole app lifetime.
        builder.Services.AddSingleton<AppViewModel>();

        // The factory itself is a singleton, so singletons can depend on it without holding a
        // scoped context; each CreateDbContext call yields a new context, which the caller
        // disposes.
        builder.Services.AddDbContextFactory<LocalSqliteDbContext>(lifetime: ServiceLifetime.Singleton);

        // Local SQLite repositories, one shared instance each.
        builder.Services.AddSingleton<LocalUserSettingsRepository>();
        builder.Services.AddSingleton<LocalClientsRepository>();
        builder.Services.AddSingleton<LocalProjectsRepository>();
        builder.Services.AddSingleton<LocalUsersRepository>();
        builder.Services.AddSingleton<LocalFishingGearRepository>();
        builder.Services.AddSingleton<LocalWeatherEventsRepository>();
        builder.Services.AddSingleton<LocalHealthSafetyEnvironmentEventRepository>();
        builder.Services.AddSingleton<LocalGuardAreasRepository>();
        builder.Services.AddSingleton<LocalBoundaryAreasRepository>();
        builder.Services.AddSingleton<LocalSurveyLinesRepository>();
        builder.Services.AddSingleton<LocalProjectPointsRepository>();
        builder.Services.AddSingleton<LocalTcpSocketConnectionRepository>();
        builder.Services.AddSingleton<LocalSerialPortConnectionRepository>();
        builder.Services.AddSingleton<LocalVesselHistoryRepository>();
        builder.Services.AddSingleton<LocalLoggedVesselsRepository>();
        builder.Services.AddSingleton<LocalCommunicationsRepository>();
        builder.Services.AddSingleton<LocalVesselsRepository>();
        builder.Services.AddSingleton<LocalVesselStatusRepository>();
        builder.Services.AddSingleton<LocalTripRepository>();
        builder.Services.AddSingleton<LocalDolphinSpeciesRepository>();
        builder.Services.AddSingleton<LocalWhaleSpeciesRepository>();
        builder.Services.AddSingleton<LocalTurtleSpeciesRepository>();
        builder.Services.AddSingleton<LocalBirdSpeciesRepository>();
        builder.Services.AddSingleton<LocalSealSpeciesRepository>();
        builder.Services.AddSingleton<LocalWildlifeRepository>();
        builder.Services.AddSingleton<LocalClientProjectUsersRepository>();
        builder.Services.AddSingleton<LocalMapEntitiesRepository>();
        builder.Services.AddSingleton<LocalEmailAddressRepository>();

        // Same factory pattern as the local database, here for the cloud Postgres context.
        builder.Services.AddDbContextFactory<CloudPostgresDbContext>(lifetime: ServiceLifetime.Singleton);

        // Adding cloud database repositories
        builder.Services.AddSingleton<ProjectsRepository>();
        builder.Services.AddSingleton<GuardAreasRepository>();
        builder.Services.AddSingleton<ProjectPointsRepository>();
        builder.Services.AddSingleton<BoundaryAreasRepository>();
        builder.Services.AddSingleton<FishingGearRepository>();
        builder.Services.AddSingleton<LoggedVesselsRepository>();
        builder.Services.AddSingleton<CommunicationsRepository>();
        builder.Services.AddSingleton<SurveyLinesRepository>();
        builder.Services.AddSingleton<TripRepository>();
        builder.Services.AddSingleton<VesselStatusRepository>();
        builder.Services.AddSingleton<VesselsRepository>();
        builder.Services.AddSingleton<WildlifeRepository>();
        builder.Services.AddSingleton<WeatherEventsRepository>();
        builder.Services.AddSingleton<HealthSafetyEnvironmentEventRepository>();

        // Open generic registration: each closed type such as BindingEnumConverter<SomeEnum> is
        // built on request, and a new instance is returned on every resolve.
        builder.Services.AddTransient(typeof(BindingEnumConverter<>));
        // The non-generic converters are stateless enough to share as singletons.
        builder.Services.AddSingleton<BindingDateOnlyConverter>();
        builder.Services.AddSingleton<BindingTimeOnlyConverter>();
        builder.Services.AddSingleton<BindingInverseBooleanConverter>();

        // A single UserState instance, so every consumer sees the same user data.
        builder.Services.AddSingleton<UserState>();
        // Registered against the interface only; consumers must ask for IClientProjectService,
        // because the concrete ClientProjectService type is not registered by itself.
        builder.Services.AddSingleton<IClientProjectService, ClientProjectService>();

        // Pages registered as singletons keep their state between navigations, because the same
        // instance comes back each time it is resolved.
        builder.Services.AddSingleton<StreamConnectionsPage>();
        builder.Services.AddSingleton<LoginPage>();
        builder.Services.AddSingleton<LoginViewModel>();

        builder.Services.AddSingleton<MapPage>();
        builder.Services.AddSingleton<MapViewModel>();

        builder.Services.AddSingleton<EmailListPage>();
        builder.Services.AddSingleton<EmailListViewModel>();

        builder.Services.AddSingleton<LogPage>();
        builder.Services.AddSingleton<LogViewModel>();
        // Shared log store and logger instances, so the log page and the logging pipeline resolve
        // the same objects.
        builder.Services.AddSingleton<ObservableLog>();
        builder.Services.AddSingleton<ObservableLogger>();

        // Map building and refreshing helpers, one shared instance each.
        builder.Services.AddSingleton<MapBuilder>();
        builder.Services.AddSingleton<SnapshotMapBuilder>();
        builder.Services.AddSingleton<MapRefresher>();

        // Event hubs are singletons so that publishers and subscribers resolve the same hub
        // object.
        builder.Services.AddSingleton<DataStreamEventHub>();

        builder.Services.AddSingleton<CriticalMessageListener>();
        builder.Services.AddSingleton<AppEventHub>();

        // Register Event hubs
        builder.Services.AddSingleton<PlaybackEventHub>();

        // A single playback service, alongside the single PlaybackEventHub registered above it.
        builder.Services.AddSingleton<PlaybackService>();

        builder.Services.AddSingleton<UsersController>();

        // One token generation service for the app lifetime.
        builder.Services.AddSingleton<TokenGenerationService>();

        // Register Cloud sync services
        builder.Services.AddSingleton<SyncService>();

        // Per-entity cloud sync services, each a singleton.
        builder.Services.AddSingleton<FishingGearSyncService>();
        builder.Services.AddSingleton<VesselSyncService>();
        builder.Services.AddSingleton<LoggedVesselSyncService>();
        builder.Services.AddSingleton<CommunicationSyncService>();
        builder.Services.AddSingleton<WildlifeSyncService>();
        builder.Services.AddSingleton<TripSyncService>();
        builder.Services.AddSingleton<VesselStatusSyncService>();
        builder.Services.AddSingleton<WildlifeSyncService>();
        builder.Services.AddSingleton<WeatherEventSyncService>();
        builder.Services.AddSingleton<HealthSafetyEnvironmentEventSyncService>();

        // Synchronization
        builder.Services.AddSingleton<SynchronizationPage>();
        builder.Services.AddSingleton<SynchronizationViewModel>();

        // Dashboard panel view models are singletons, while DashboardPage is transient, so a
        // rebuilt page resolves the same panel state.
        builder.Services.AddSingleton<DashboardViewModel>();
        builder.Services.AddSingleton<SynchronizationPanelViewModel>();
        builder.Services.AddSingleton<ProjectMappingPanelViewModel>();

        builder.Services.AddSingleton<MapEntityFiltersViewModel>();

        builder.Services.AddSingleton<ProjectPage>();
        builder.Services.AddSingleton<ProjectViewModel>();

        builder.Services.AddSingleton<ProjectAreasService>();
        // Each closed generic type is a separate registration, so these are four distinct
        // singleton instances, one per project area type.
        builder.Services.AddSingleton<ProjectAreaDownloadService<GuardArea>>();
        builder.Services.AddSingleton<ProjectAreaDownloadService<SurveyLine>>();
        builder.Services.AddSingleton<ProjectAreaDownloadService<ProjectPoint>>();
        builder.Services.AddSingleton<ProjectAreaDownloadService<BoundaryArea>>();

        builder.Services.AddSingleton<OwnVesselService>();

        // Services for own vessel, midnight datetime, AIS and ARPA entities, each a single shared
        // instance.
        builder.Services.AddSingleton<MidnightDatetimeService>();
        builder.Services.AddSingleton<AisEntitiesService>();
        builder.Services.AddSingleton<ArpaEntitiesService>();

        builder.Services.AddSingleton<HealthSafetyEnvironmentEventProvider>();

        builder.Services.AddSingleton<MapEntityListViewModel>();

        builder.Services.AddSingleton<SelectedWildlifeService>();
        builder.Services.AddSingleton<MapEntityFiltersService>();

        // Report services are singletons even though ReportsPage and ReportsViewModel are
        // transient.
        builder.Services.AddSingleton<ReportsService>();
        builder.Services.AddSingleton<DailyProgressReportMapBuilder>();

        // Add services not tied to Maui
        builder.Services.AddSingleton<DiagnosticsLogger>();

        // Stream reading and processing services, together with the StreamConnectionsViewModel
        // singleton below.
        builder.Services.AddSingleton<DataStreamReaderManager>();
        builder.Services.AddSingleton<StreamDataProcessor>();

        builder.Services.AddSingleton<StreamConnectionsViewModel>();

        // The helper registrations must come before Build; after Build the service collection can
        // no longer change.
        builder.RegisterTransientServices();
        builder.RegisterMapsuiProviders();
        // The returned builder is not used here; the return value only allows chaining.
        builder.RegisterMapPopupServices();

        // Runs on builder.Configuration before Build, so whatever sources it adds are part of the
        // configuration the built app exposes.
        builder.Configuration.AddConfiguration();

        // Produces the app and its service provider from every registration made above.
        return builder.Build();
    }


    /// <summary>
    /// Map layer providers, each a singleton, so all map builders that resolve a provider share its
    /// state.
    /// </summary>
    private static void RegisterMapsuiProviders(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<GuardAreaDistanceProvider>();
        builder.Services.AddSingleton<RestrictedAreaLayerProvider>();
        builder.Services.AddSingleton<GuardAreaCPAProvider>();
        builder.Services.AddSingleton<VesselTrackProvider>();
        builder.Services.AddSingleton<PlaybackProvider>();
        builder.Services.AddSingleton<CPAProvider>();
        builder.Services.AddSingleton<ScaledVesselProvider>();
        builder.Services.AddSingleton<CourseOverGroundProvider>();
        builder.Services.AddSingleton<VesselHistoryProvider>();
        builder.Services.AddSingleton<VesselProvider>();
        builder.Services.AddSingleton<FishingGearProvider>();
        builder.Services.AddSingleton<OwnVesselProvider>();
        builder.Services.AddSingleton<InnerBufferZoneProvider>();
        builder.Services.AddSingleton<OuterBufferZoneProvider>();
        builder.Services.AddSingleton<BoundaryAreaProvider>();
        builder.Services.AddSingleton<SurveyLineProvider>();
        builder.Services.AddSingleton<CableProvider>();
        builder.Services.AddSingleton<CommunicationProvider>();
        builder.Services.AddSingleton<LoggedVesselProvider>();
        builder.Services.AddSingleton<ProjectPointsProvider>();
        builder.Services.AddSingleton<WildlifeProvider>();
        builder.Services.AddSingleton<WeatherEventProvider>();
    }

    /// <summary>
    /// Transient pages and view models are built anew on every resolve, so none of their state
    /// survives leaving and reopening them.
    /// </summary>
    private static void RegisterTransientServices(this MauiAppBuilder builder)
    {
        builder.Services.AddTransient<ApplicationSettingsPage>();
        builder.Services.AddTransient<ApplicationSettingsViewModel>();
        builder.Services.AddTransient<ReportsPage>();
        builder.Services.AddTransient<DashboardPage>();

        builder.Services.AddTransient<ReportsViewModel>();
        builder.Services.AddTransient<ProjectMappingPage>();
        builder.Services.AddTransient<ProjectMappingViewModel>();
        builder.Services.AddTransient<ReportsPanelViewModel>();
    }


    /// <summary>
    /// Public and returning the builder, unlike the two private helpers, so it can also be chained
    /// from outside this class.
    /// </summary>
    public static MauiAppBuilder RegisterMapPopupServices(this MauiAppBuilder builder)
    {
        // A single popup service instance shared by every consumer.
        builder.Services.AddSingleton<ObservableMapPopupService>();

        // Each entity gets a view popup, usually an edit popup, and a selected-item view model,
        // all singletons. Reopening a popup reuses the same instance and its bound view model.
        builder.Services.AddSingleton<VesselViewPopup>();
        builder.Services.AddSingleton<SelectedVesselViewModel>();

        builder.Services.AddSingleton<LoggedVesselViewPopup>();
        builder.Services.AddSingleton<LoggedVesselEditPopup>();
        builder.Services.AddSingleton<SelectedLoggedVesselViewModel>();

        builder.Services.AddSingleton<FishingGearViewPopup>();
        builder.Services.AddSingleton<FishingGearEditPopup>();
        builder.Services.AddSingleton<SelectedFishingGearViewModel>();

        builder.Services.AddSingleton<CommunicationViewPopup>();
        builder.Services.AddSingleton<CommunicationEditPopup>();
        builder.Services.AddSingleton<SelectedCommunicationViewModel>();

        builder.Services.AddSingleton<WildlifeViewPopup>();
        builder.Services.AddSingleton<WildlifeEditPopup>();
        builder.Services.AddSingleton<SelectedWildlifeViewModel>();

        builder.Services.AddSingleton<WeatherEventViewPopup>();
        builder.Services.AddSingleton<WeatherEventEditPopup>();
        builder.Services.AddSingleton<SelectedWeatherEventViewModel>();

        builder.Services.AddSingleton<HealthSafetyEnvironmentEventViewPopup>();
        builder.Services.AddSingleton<HealthSafetyEnvironmentEventEditPopup>();
        builder.Services.AddSingleton<SelectedHealthSafetyEnvironmentEventViewModel>();

        return builder;
    }
}
