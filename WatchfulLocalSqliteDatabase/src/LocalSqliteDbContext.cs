/*
 * Opens the application's local SQLite database through Entity Framework Core and exposes one set
 * per stored entity type. The constructor settles the file path, creates its folder when missing
 * and takes an optional logger. It then runs migrations, so the schema is current before any
 * query. OnConfiguring reads that path and logger to set up the SQLite connection and command
 * logging. OnModelCreating applies each entity's mapping class.
 */
using WatchfulLocalSqliteDatabase.Configurations.Entities;
using WatchfulModels;
using WatchfulModels.Connections;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Settings;
using WatchfulModels.Utilities;
using WatchfulModels.Wildlife;
using WatchfulModels.Wildlife.Species;

namespace WatchfulLocalSqliteDatabase;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

public class LocalSqliteDbContext : LoggableDbContext
{
    /// <summary>
    /// Starts as a logger that discards everything, so logging in OnConfiguring needs no null check
    /// when the caller passes no logger.
    /// </summary>
    private readonly ILogger<LocalSqliteDbContext> logger =
        new Microsoft.Extensions.Logging.Abstractions.NullLogger<LocalSqliteDbContext>();

    /// <summary>
    /// A null path falls back to "database.db3" in the folder that FolderInfo.GetAppDataFolder
    /// returns.
    /// </summary>
    public LocalSqliteDbContext(string? path = null, ILogger<LocalSqliteDbContext>? logger = null)
    {
        if (path == null)
        {
            DbPath = System.IO.Path.Join(FolderInfo.GetAppDataFolder(), "database.db3");
        }
        else
        {
            DbPath = path;
        }

        // For a bare file name such as "database.db3" the directory name is empty, so the guard
        // skips folder creation and SQLite uses the working directory; for "data/x.db3" the folder
        // "data" is created first, because SQLite will not create missing folders.
        var folderPath = System.IO.Path.GetDirectoryName(DbPath);
        if (!string.IsNullOrWhiteSpace(folderPath) && !System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        }

        // The logger must be assigned before Migrate runs, because migration triggers
        // OnConfiguring and its commands are logged through this field.
        if (logger != null)
        {
            this.logger = logger;
        }

        // Applies any pending migrations and creates the database file if it is absent; it relies
        // on DbPath and the logger already being set above.
        this.Database.Migrate();
    }

    /// <summary>
    /// Each set is expression-bodied and calls Set&lt;T&gt;() on access, so the context declares no
    /// DbSet fields.
    /// </summary>
    public DbSet<Vessel> Vessels => Set<Vessel>();
    public DbSet<LoggedVessel> LoggedVessels => Set<LoggedVessel>();
    public DbSet<Communication> Communications => Set<Communication>();
    public DbSet<FishingGear> FishingGear => Set<FishingGear>();
    public DbSet<VesselHistory> VesselHistory => Set<VesselHistory>();
    public DbSet<KeyValueSetting> KeyValueSettings => Set<KeyValueSetting>();
    public DbSet<WeatherEvent> WeatherEvents => Set<WeatherEvent>();
    public DbSet<HealthSafetyEnvironmentEvent> HealthSafetyEnvironmentEvents => Set<HealthSafetyEnvironmentEvent>();
    public DbSet<User> Users => Set<User>();
    public DbSet<Project> Projects => Set<Project>();
    public DbSet<Client> Clients => Set<Client>();
    public DbSet<Trip> Trips => Set<Trip>();
    public DbSet<GuardArea> GuardAreas => Set<GuardArea>();
    public DbSet<SurveyLine> SurveyLines => Set<SurveyLine>();
    public DbSet<ProjectPoint> ProjectPoints => Set<ProjectPoint>();
    public DbSet<BoundaryArea> BoundaryAreas => Set<BoundaryArea>();
    public DbSet<TcpSocketConnection> TcpSocketConnections => Set<TcpSocketConnection>();
    public DbSet<SerialPortConnection> SerialPortConnections => Set<SerialPortConnection>();
    public DbSet<ClientProjectUser> ClientProjectUsers => Set<ClientProjectUser>();
    public DbSet<Wildlife> Wildlife => Set<Wildlife>();
    public DbSet<VesselStatus> VesselStatuses => Set<VesselStatus>();
    public DbSet<TurtleSpecies> TurtleSpecies => Set<TurtleSpecies>();
    public DbSet<BirdSpecies> BirdSpecies => Set<BirdSpecies>();
    public DbSet<WhaleSpecies> WhaleSpecies => Set<WhaleSpecies>();
    public DbSet<SealSpecies> SealSpecies => Set<SealSpecies>();
    public DbSet<DolphinSpecies> DolphinSpecies => Set<DolphinSpecies>();
    public DbSet<EmailAddress> EmailAddresses => Set<EmailAddress>();

    /// <summary>
    /// Read only in OnConfiguring to build the connection string.
    /// </summary>
    private string DbPath { get; }

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        // Only database command messages at Debug level reach the logger, and sensitive data
        // logging puts parameter values into those messages.
        options.UseSqlite($"Data Source={DbPath}")
            .LogTo(s => logger.LogDebug(s), new[] { DbLoggerCategory.Database.Command.Name },
                LogLevel.Debug).EnableSensitiveDataLogging();
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // EF reads and writes entity values through property getters and setters instead of
        // backing fields.
        modelBuilder.UsePropertyAccessMode(PropertyAccessMode.Property);

        // An entity added as a DbSet above also needs its configuration applied here, or EF maps
        // it only by convention.
        modelBuilder.ApplyConfiguration(new FishingGearConfiguration());
        modelBuilder.ApplyConfiguration(new KeyValueSettingConfiguration());
        modelBuilder.ApplyConfiguration(new VesselConfiguration());
        modelBuilder.ApplyConfiguration(new LoggedVesselConfiguration());
        modelBuilder.ApplyConfiguration(new CommunicationConfiguration());
        modelBuilder.ApplyConfiguration(new VesselHistoryConfiguration());
        modelBuilder.ApplyConfiguration(new HealthSafetyEnvironmentEventConfiguration());
        modelBuilder.ApplyConfiguration(new WeatherEventsConfiguration());
        modelBuilder.ApplyConfiguration(new UserConfiguration());
        modelBuilder.ApplyConfiguration(new ClientConfiguration());
        modelBuilder.ApplyConfiguration(new ProjectConfiguration());
        modelBuilder.ApplyConfiguration(new GuardAreaConfiguration());
        modelBuilder.ApplyConfiguration(new SurveyLineConfiguration());
        modelBuilder.ApplyConfiguration(new BoundaryAreaConfiguration());
        modelBuilder.ApplyConfiguration(new ProjectPointConfiguration());
        modelBuilder.ApplyConfiguration(new SerialPortConnectionConfiguration());
        modelBuilder.ApplyConfiguration(new TcpSocketConnectionConfiguration());
        modelBuilder.ApplyConfiguration(new ClientProjectStateConfiguration());
        modelBuilder.ApplyConfiguration(new WildlifeConfiguration());
        modelBuilder.ApplyConfiguration(new TripConfiguration());
        modelBuilder.ApplyConfiguration(new VesselStatusConfiguration());
        modelBuilder.ApplyConfiguration(new TurtleSpeciesConfiguration());
        modelBuilder.ApplyConfiguration(new BirdSpeciesConfiguration());
        modelBuilder.ApplyConfiguration(new WhaleSpeciesConfiguration());
        modelBuilder.ApplyConfiguration(new SealSpeciesConfiguration());
        modelBuilder.ApplyConfiguration(new DolphinSpeciesConfiguration());
    }
}
