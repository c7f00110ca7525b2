/*
 * Defines the Entity Framework Core context for the cloud PostgreSQL database. It exposes one set
 * per model type for vessels, trips, events, clients, projects and project areas. It connects
 * through Npgsql with spatial support and builds its model from per-entity configuration classes.
 * A logger can be injected; otherwise a no-op logger is used.
 */
using Microsoft.EntityFrameworkCore;
using NetTopologySuite.Geometries;
using WatchfulCloudPostgresDatabase.Configurations.Entities;
using WatchfulModels;
using WatchfulModels.Wildlife;
using WatchfulModels.ProjectAreas;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Laraue.EfCoreTriggers.PostgreSql.Extensions;

namespace WatchfulCloudPostgresDatabase;

public class CloudPostgresDbContext : LoggableDbContext
{

    public DbSet<Vessel> Vessels { get; set; }
    public DbSet<FishingGear> FishingGear { get; set; }
    public DbSet<Wildlife> Wildlife { get; set; }
    public DbSet<Trip> Trips { get; set; }
    public DbSet<VesselStatus> VesselStatuses { get; set; }
    public DbSet<LoggedVessel> LoggedVessels { get; set; }
    public DbSet<Communication> Communications { get; set; }
    public DbSet<WeatherEvent> WeatherEvents { get; set; }
    public DbSet<HealthSafetyEnvironmentEvent> HealthSafetyEnvironmentEvents { get; set; }
    public DbSet<VesselHistory> VesselHistory { get; set; }

    public DbSet<Client> Clients { get; set; }
    public DbSet<Project> Projects { get; set; }

    public DbSet<GuardArea> GuardAreas { get; set; }
    public DbSet<BoundaryArea> BoundaryAreas { get; set; }
    public DbSet<ProjectPoint> ProjectPoints { get; set; }
    public DbSet<SurveyLine> SurveyLines { get; set; }

    /// <summary>
    /// Starts as a no-op logger, so the field is never null when the constructor receives none.
    /// </summary>
    private readonly ILogger<CloudPostgresDbContext> logger = new NullLogger<CloudPostgresDbContext>();

    public CloudPostgresDbContext(ILogger<CloudPostgresDbContext>? logger = null)
    {
        if (logger != null)
        {
            this.logger = logger;
        }
    }

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        // The connection string comes from the WATCHFUL_CLOUD_DB environment variable and falls
        // back to a built-in one when that variable is unset.
        options.UseNpgsql(Environment.GetEnvironmentVariable("WATCHFUL_CLOUD_DB") ?? "Host=203.0.113.10;Port=5432;Database=watchfulapp;Username=postgres;Password=<password>;Pooling=False;", o =>
        {
            // NetTopologySuite lets geometry properties map to PostGIS types; the 180-second
            // command timeout allows long-running queries.
            o.UseNetTopologySuite();
            o.CommandTimeout(180);
        });

        // Registers the trigger extension so that triggers declared in the model are translated
        // for PostgreSQL.
        options.UsePostgreSqlTriggers();
        // This is a process-wide Npgsql switch that restores the older DateTime-to-timestamp
        // mapping, and it is set again each time a context is configured.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Declaring both extensions lets migrations enable PostGIS for geometry columns and
        // uuid-ossp for UUID generation functions.
        modelBuilder.HasPostgresExtension("postgis");
        modelBuilder.HasPostgresExtension("uuid-ossp");
        modelBuilder.ApplyConfiguration(new FishingGearConfiguration());
        modelBuilder.ApplyConfiguration(new WildlifeConfiguration());
        modelBuilder.ApplyConfiguration(new TripConfiguration());
        modelBuilder.ApplyConfiguration(new VesselStatusConfiguration());
        modelBuilder.ApplyConfiguration(new LoggedVesselConfiguration());
        modelBuilder.ApplyConfiguration(new CommunicationConfiguration());
        modelBuilder.ApplyConfiguration(new WeatherEventConfiguration());
        modelBuilder.ApplyConfiguration(new HealthSafetyEnvironmentEventConfiguration());
        modelBuilder.ApplyConfiguration(new VesselConfiguration());
        modelBuilder.ApplyConfiguration(new VesselHistoryConfiguration());

        modelBuilder.ApplyConfiguration(new ClientConfiguration());
        modelBuilder.ApplyConfiguration(new ProjectConfiguration());

        modelBuilder.ApplyConfiguration(new GuardAreaConfiguration());
        modelBuilder.ApplyConfiguration(new BoundaryAreaConfiguration());
        modelBuilder.ApplyConfiguration(new ProjectPointConfiguration());
        modelBuilder.ApplyConfiguration(new SurveyLineConfiguration());
    }
}
