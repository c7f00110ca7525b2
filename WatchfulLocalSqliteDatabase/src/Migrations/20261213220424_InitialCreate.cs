/*
 * Builds the local SQLite schema in one step and can tear it down again. Up first creates the
 * tables that hold no foreign keys, among them Clients, Projects and Users, then the tables that
 * point at them, then puts fixed rows into the five species tables, and last adds the indexes.
 * Down drops every table Up made, with Clients, Users and Projects last. Throughout, GUIDs and
 * dates are stored as TEXT, flags as INTEGER 0 or 1, coordinates and measures as REAL, and several
 * enum-valued columns as member-name TEXT.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace WatchfulLocalSqliteDatabase.src.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The five species lookup tables share this shape: an INTEGER primary key Id with
            // AUTOINCREMENT and a nullable Name. AUTOINCREMENT makes SQLite give a new row an id
            // above the largest it has ever used in the table, so the id of a deleted row is not
            // handed out again. The uniqueness of Name comes from indexes made near the end of Up,
            // after the seed rows are in.
            migrationBuilder.CreateTable(
                name: "BirdSpecies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BirdSpecies", x => x.Id);
                });

            // Clients carries the Guid, CreatedDate and ModifiedDate trio found on most tables
            // here. Guid has no default, so every insert must supply it. The two dates default to
            // datetime('now'), which SQLite computes as the current UTC time in text form; a
            // default fills a column only when an INSERT leaves it out, and no trigger in this
            // schema updates ModifiedDate when a row changes.
            migrationBuilder.CreateTable(
                name: "Clients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Clients", x => x.Id);
                });

            // Communications is the first of the logged-record tables, which share LoggedByMmsi,
            // DateTime, SyncState, Deleted, ClientId and ProjectId. LoggedByMmsi is a uint kept in
            // SQLite's 64-bit INTEGER, which holds the whole uint range up to 4294967295.
            // SyncState is member-name text defaulting to NotSynchronized and Deleted defaults to
            // 0, so a plain insert starts unsynchronized and not deleted. ClientId and ProjectId
            // have no foreign keys here, so deleting a project leaves these rows in place.
            // CommunicationType and CallType have no default and must be given.
            migrationBuilder.CreateTable(
                name: "Communications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    CommunicationType = table.Column<string>(type: "TEXT", nullable: false),
                    CallType = table.Column<string>(type: "TEXT", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Communications", x => x.Id);
                });

            // Same shape as BirdSpecies; its five seed rows and its unique Name index are added
            // further down.
            migrationBuilder.CreateTable(
                name: "DolphinSpecies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DolphinSpecies", x => x.Id);
                });

            // EmailAddresses is keyed by the Address text itself, with no Id, Guid or date
            // columns, so changing an address means changing the row's key. SQLite compares TEXT
            // keys with its default BINARY collation, so two addresses that differ only in letter
            // case are separate rows. MainEmailList and SecondaryEmailList have no default, so
            // every insert must give both flags.
            migrationBuilder.CreateTable(
                name: "EmailAddresses",
                columns: table => new
                {
                    Address = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    MainEmailList = table.Column<bool>(type: "INTEGER", nullable: false),
                    SecondaryEmailList = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EmailAddresses", x => x.Address);
                });

            // FishingGear stores the gear position and a vessel position together with a Bearing
            // and a Distance as plain REAL values; nothing in the schema keeps these figures
            // consistent with one another. MeasurementUnit is the one INTEGER-coded field here,
            // while GearType is NOT NULL TEXT with no default. ServerVersionNumber defaults to 1,
            // as Wildlife's does, so a row inserted without a version starts at 1.
            migrationBuilder.CreateTable(
                name: "FishingGear",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GearType = table.Column<string>(type: "TEXT", nullable: false),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    VesselLatitude = table.Column<double>(type: "REAL", nullable: false),
                    VesselLongitude = table.Column<double>(type: "REAL", nullable: false),
                    Bearing = table.Column<double>(type: "REAL", nullable: false),
                    Distance = table.Column<double>(type: "REAL", nullable: false),
                    MeasurementUnit = table.Column<int>(type: "INTEGER", nullable: false),
                    VesselName = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    ServerVersionNumber = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 1),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FishingGear", x => x.Id);
                });

            // HealthSafetyEnvironmentEvents follows the logged-record pattern of Communications.
            // HealthSafetyEnvironmentType is NOT NULL TEXT with no default, so an insert that
            // leaves it out is refused, while Description may be NULL.
            migrationBuilder.CreateTable(
                name: "HealthSafetyEnvironmentEvents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    HealthSafetyEnvironmentType = table.Column<string>(type: "TEXT", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HealthSafetyEnvironmentEvents", x => x.Id);
                });

            // LoggedVessels holds a target's position and motion, the logging vessel's own
            // position and motion in the Own columns, and distance, bearing, CPA, TCPA and
            // kilometre point figures, all as REAL values the database stores as given rather than
            // works out. ThreatRating, TargetMethod and TypeOfVessel are NOT NULL TEXT with no
            // default. MMSI has no index here, unlike VesselHistory.MMSI.
            migrationBuilder.CreateTable(
                name: "LoggedVessels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ThreatRating = table.Column<string>(type: "TEXT", nullable: false),
                    TargetMethod = table.Column<string>(type: "TEXT", nullable: false),
                    TypeOfVessel = table.Column<string>(type: "TEXT", nullable: false),
                    Shape = table.Column<string>(type: "TEXT", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    OwnLatitude = table.Column<double>(type: "REAL", nullable: false),
                    OwnLongitude = table.Column<double>(type: "REAL", nullable: false),
                    TargetSpeedOverGround = table.Column<double>(type: "REAL", nullable: false),
                    TargetCourseOverGround = table.Column<double>(type: "REAL", nullable: false),
                    OwnSpeedOverGround = table.Column<double>(type: "REAL", nullable: false),
                    OwnCourseOverGround = table.Column<double>(type: "REAL", nullable: false),
                    DistanceToAsset = table.Column<double>(type: "REAL", nullable: false),
                    BearingToAsset = table.Column<double>(type: "REAL", nullable: false),
                    CpaToAsset = table.Column<double>(type: "REAL", nullable: false),
                    TcpaToAsset = table.Column<double>(type: "REAL", nullable: false),
                    KilometerPoints = table.Column<double>(type: "REAL", nullable: false),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    MMSI = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoggedVessels", x => x.Id);
                });

            // Projects is the principal table for six foreign keys made below, from BoundaryAreas,
            // GuardAreas, ProjectPoints, SurveyLines, ClientProject and ClientProjectUsers.
            // ProjectOwner is a plain INTEGER with no foreign key behind it. StartDateUTC,
            // EndDateUTC and Active have no defaults, so every new project row must give them.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ContactNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectOwner = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDateUTC = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDateUTC = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Projects", x => x.Id);
                });

            // Same shape as BirdSpecies; its three seed rows follow in the InsertData calls.
            migrationBuilder.CreateTable(
                name: "SealSpecies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SealSpecies", x => x.Id);
                });

            // SerialPortConnections stores a port name, a baud rate and a description beside the
            // shared Guid and dates. BaudRate is NOT NULL with no default, so an insert must give
            // it, while PortName may be NULL.
            migrationBuilder.CreateTable(
                name: "SerialPortConnections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PortName = table.Column<string>(type: "TEXT", nullable: true),
                    BaudRate = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SerialPortConnections", x => x.Id);
                });

            // TcpSocketConnections stores an address, a port number and a description. There is no
            // column for the Connection property, which StreamConnectionConfiguration leaves
            // unmapped for TcpSocketConnectionConfiguration. PortNumber is NOT NULL without a
            // default; IpAddress may be NULL.
            migrationBuilder.CreateTable(
                name: "TcpSocketConnections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IpAddress = table.Column<string>(type: "TEXT", nullable: true),
                    PortNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TcpSocketConnections", x => x.Id);
                });

            // Trips holds StartDate and a nullable EndDate, which TripConfiguration writes as UTC
            // and reads back tagged Utc; a TEXT column keeps no DateTimeKind of its own, which is
            // why that tagging on read is needed. A NULL EndDate stays NULL. Unlike StartDate, the
            // DateTime column defaults to datetime('now').
            migrationBuilder.CreateTable(
                name: "Trips",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Trips", x => x.Id);
                });

            // Same shape as BirdSpecies; its rows match the list in TurtleSpeciesConfiguration.
            migrationBuilder.CreateTable(
                name: "TurtleSpecies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TurtleSpecies", x => x.Id);
                });

            // Users has no foreign keys of its own, but KeyValueSettings points at Users.Id with a
            // cascade, so removing a user removes that user's settings. LastLogin,
            // TokenExpiryDate, LoggedOutManually and OwnVesselMmsi are NOT NULL with no default,
            // so a new user row must give them all. Username has no unique index in this schema.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Username = table.Column<string>(type: "TEXT", nullable: true),
                    OwnVesselName = table.Column<string>(type: "TEXT", nullable: true),
                    Token = table.Column<string>(type: "TEXT", nullable: true),
                    OwnVesselMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    LastLogin = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TokenExpiryDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LoggedOutManually = table.Column<bool>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // VesselHistory has no SyncState, Deleted, ClientId or ProjectId columns and no
            // foreign key to Vessels; its rows relate to a vessel only through MMSI, which gets
            // the non-unique index IX_VesselHistory_MMSI from VesselHistoryConfiguration near the
            // end of Up.
            migrationBuilder.CreateTable(
                name: "VesselHistory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    SpeedOverGround = table.Column<double>(type: "REAL", nullable: false),
                    CourseOverGround = table.Column<double>(type: "REAL", nullable: false),
                    TrueHeading = table.Column<uint>(type: "INTEGER", nullable: false),
                    MMSI = table.Column<uint>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VesselHistory", x => x.Id);
                });

            // Vessels has only the columns VesselConfiguration keeps; the history, shape and CPA
            // properties it ignores have none. Unlike the logged-record tables, DateTime and
            // SyncState have no defaults here, so each insert must supply both, and SyncState
            // holds member-name text. Type, ShipType and AlarmState are stored as INTEGER rather
            // than text, and TargetNumber is the only nullable number.
            migrationBuilder.CreateTable(
                name: "Vessels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Uid = table.Column<int>(type: "INTEGER", nullable: false),
                    MessageType = table.Column<uint>(type: "INTEGER", nullable: false),
                    IMONumber = table.Column<uint>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    CourseOverGround = table.Column<double>(type: "REAL", nullable: false),
                    SpeedOverGround = table.Column<double>(type: "REAL", nullable: false),
                    Command = table.Column<string>(type: "TEXT", nullable: true),
                    Message = table.Column<string>(type: "TEXT", nullable: true),
                    CallSign = table.Column<string>(type: "TEXT", nullable: true),
                    TrueHeading = table.Column<uint>(type: "INTEGER", nullable: false),
                    ShipType = table.Column<int>(type: "INTEGER", nullable: false),
                    DimensionToBow = table.Column<uint>(type: "INTEGER", nullable: false),
                    DimensionToStern = table.Column<uint>(type: "INTEGER", nullable: false),
                    DimensionToPort = table.Column<uint>(type: "INTEGER", nullable: false),
                    DimensionToStarboard = table.Column<uint>(type: "INTEGER", nullable: false),
                    AlarmState = table.Column<int>(type: "INTEGER", nullable: false),
                    TargetNumber = table.Column<uint>(type: "INTEGER", nullable: true),
                    IsOwnVessel = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsARPA = table.Column<bool>(type: "INTEGER", nullable: false),
                    AreDimensionsUpdated = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    MMSI = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Vessels", x => x.Id);
                });

            // VesselStatuses links to a trip only by the value in TripGuid: there is no foreign
            // key or index on it, and Trips.Guid is neither a key nor unique, so the schema does
            // not check that the trip exists. VesselStatusType holds member-name text from
            // VesselStatusConfiguration, which also keeps StartDate and EndDate in UTC the same
            // way as for Trips.
            migrationBuilder.CreateTable(
                name: "VesselStatuses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TripGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                    VesselStatusType = table.Column<string>(type: "TEXT", nullable: false),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VesselStatuses", x => x.Id);
                });

            // WeatherEvents stores its five conditions as NOT NULL member-name TEXT with no
            // defaults, so an insert must give every one; WeatherEventsConfiguration supplies the
            // conversions. There is no ServerVersionNumber column here, unlike FishingGear and
            // Wildlife.
            migrationBuilder.CreateTable(
                name: "WeatherEvents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WindStrength = table.Column<string>(type: "TEXT", nullable: false),
                    WindDirection = table.Column<string>(type: "TEXT", nullable: false),
                    SeaState = table.Column<string>(type: "TEXT", nullable: false),
                    SeaSwell = table.Column<string>(type: "TEXT", nullable: false),
                    SeaVisibility = table.Column<string>(type: "TEXT", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WeatherEvents", x => x.Id);
                });

            // Same shape as BirdSpecies; its six rows match the list in WhaleSpeciesConfiguration.
            migrationBuilder.CreateTable(
                name: "WhaleSpecies",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WhaleSpecies", x => x.Id);
                });

            // Wildlife keeps Species as free TEXT with no foreign key to any species table, so
            // renaming or removing a seeded species row leaves stored Wildlife rows as they were.
            // WildlifeType, DirectionOfTravel and WildlifeAction hold member-name text from
            // WildlifeConfiguration, and ServerVersionNumber defaults to 1, matching
            // HasDefaultValue(1) there.
            migrationBuilder.CreateTable(
                name: "Wildlife",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WildlifeType = table.Column<string>(type: "TEXT", nullable: false),
                    Species = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    DirectionOfTravel = table.Column<string>(type: "TEXT", nullable: false),
                    Latitude = table.Column<double>(type: "REAL", nullable: false),
                    Longitude = table.Column<double>(type: "REAL", nullable: false),
                    OwnLatitude = table.Column<double>(type: "REAL", nullable: false),
                    OwnLongitude = table.Column<double>(type: "REAL", nullable: false),
                    WildlifeAction = table.Column<string>(type: "TEXT", nullable: false),
                    LoggedByMmsi = table.Column<uint>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    ServerVersionNumber = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 1),
                    SyncState = table.Column<string>(type: "TEXT", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Wildlife", x => x.Id);
                });

            // BoundaryAreas, GuardAreas, ProjectPoints and SurveyLines are keyed by Guid rather
            // than an integer Id, with no default, so the caller supplies the key. Geometry is
            // nullable TEXT; the TRAX and USR exports skip objects without geometry. Type and
            // Color default to 0 and IsActiveArea to 0. BoundaryAreas has no InnerBufferZone or
            // OuterBufferZone text columns, only the metre values the other three also carry.
            migrationBuilder.CreateTable(
                name: "BoundaryAreas",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    IsActiveArea = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    Geometry = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_BoundaryAreas", x => x.Guid);
                    // Cascade means deleting a Projects row also deletes its boundary areas;
                    // GuardAreas, ProjectPoints and SurveyLines declare the same rule. ClientId
                    // has no foreign key, so its value is not checked against Clients.
                    table.ForeignKey(
                        name: "FK_BoundaryAreas_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ClientProject is a link table between Clients and Projects with no columns of its
            // own, and both its foreign keys cascade, so deleting either a client or a project
            // removes its links.
            migrationBuilder.CreateTable(
                name: "ClientProject",
                columns: table => new
                {
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets each client and project pair appear once; a second
                    // link for the same pair is refused. ClientId leads the key, so lookups by
                    // client can use it, while lookups by project use IX_ClientProject_ProjectId
                    // made below.
                    table.PrimaryKey("PK_ClientProject", x => new { x.ClientId, x.ProjectId });
                    table.ForeignKey(
                        name: "FK_ClientProject_Clients_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Clients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClientProject_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ClientProjectUsers is keyed by UserId alone, with AUTOINCREMENT, so each UserId
            // holds one row and thus one client and project pair at a time. UserId has no foreign
            // key to Users. ClientId and ProjectId are nullable, and a NULL in either passes its
            // foreign key check.
            migrationBuilder.CreateTable(
                name: "ClientProjectUsers",
                columns: table => new
                {
                    UserId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientProjectUsers", x => x.UserId);
                    // With no onDelete action these keys get the database default of NO ACTION, so
                    // with foreign keys enforced a Clients or Projects row that a
                    // ClientProjectUsers row still names cannot be deleted, unlike the cascading
                    // links of ClientProject.
                    table.ForeignKey(
                        name: "FK_ClientProjectUsers_Clients_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Clients",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ClientProjectUsers_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // GuardAreas adds AreaNumber, AreaSubNumber and a StartKP to EndKP range to the shared
            // area shape. None of these has a unique index or a check, so repeated numbers, or a
            // StartKP above EndKP, are stored as given.
            migrationBuilder.CreateTable(
                name: "GuardAreas",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    AreaNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    AreaSubNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    StartKP = table.Column<double>(type: "REAL", nullable: false),
                    EndKP = table.Column<double>(type: "REAL", nullable: false),
                    IsActiveArea = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    InnerBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    OuterBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    Geometry = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GuardAreas", x => x.Guid);
                    table.ForeignKey(
                        name: "FK_GuardAreas_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProjectPoints carries GeometryBuffer besides Geometry and the two buffer zone texts,
            // all nullable TEXT. Deleting the project cascades to these rows.
            migrationBuilder.CreateTable(
                name: "ProjectPoints",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    GeometryBuffer = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    InnerBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    OuterBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    Geometry = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectPoints", x => x.Guid);
                    table.ForeignKey(
                        name: "FK_ProjectPoints_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SurveyLines has the same columns as ProjectPoints less GeometryBuffer; like
            // ProjectPoints it has no IsActiveArea column, unlike BoundaryAreas and GuardAreas.
            migrationBuilder.CreateTable(
                name: "SurveyLines",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ClientId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "REAL", nullable: false),
                    InnerBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    OuterBufferZone = table.Column<string>(type: "TEXT", nullable: true),
                    Geometry = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SurveyLines", x => x.Guid);
                    table.ForeignKey(
                        name: "FK_SurveyLines_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KeyValueSettings stores one text value per key and user; that pairing is held by the
            // unique IX_KeyValueSettings_Key_UserId index made below, not by the Id primary key.
            // Key and Value are both nullable TEXT, so any typing of a value is left to the code
            // that reads it.
            migrationBuilder.CreateTable(
                name: "KeyValueSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')"),
                    ModifiedDate = table.Column<DateTime>(type: "TEXT", nullable: false, defaultValueSql: "datetime('now')")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeyValueSettings", x => x.Id);
                    // Cascade: deleting a Users row deletes every setting whose UserId points at
                    // it, the link that UserConfiguration notes is made by convention.
                    table.ForeignKey(
                        name: "FK_KeyValueSettings_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seed rows go in with explicit Ids 1 to 3, Id 1 being the unidentified entry as in
            // the other species tables. Under AUTOINCREMENT the next bird inserted without an Id
            // gets 4. The object[,] grids are the multidimensional arrays that the CA1814 warning,
            // switched off at the top, would flag. The rows go in before the unique Name index, so
            // a repeated seed name would make that index creation fail.
            migrationBuilder.InsertData(
                table: "BirdSpecies",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Unidentified Bird Species" },
                    { 2, "Albatross" },
                    { 3, "Gannet" }
                });

            // Five dolphin rows with Ids 1 to 5; a later insert without an Id gets 6.
            migrationBuilder.InsertData(
                table: "DolphinSpecies",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Unidentified Dolphin Species" },
                    { 2, "Atlantic White-Sided Dolphin" },
                    { 3, "Common Bottlenose Dolphin" },
                    { 4, "Harbor Porpoise" },
                    { 5, "Short-Beaked Common Dolphin" }
                });

            // Three seal rows with Ids 1 to 3.
            migrationBuilder.InsertData(
                table: "SealSpecies",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Unidentified Seal Species" },
                    { 2, "Gray Seal" },
                    { 3, "Harbor Seal" }
                });

            // The same five rows as TurtleSpeciesConfiguration's list; editing that list changes
            // this table only through a new migration.
            migrationBuilder.InsertData(
                table: "TurtleSpecies",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Unidentified Turtle Species" },
                    { 2, "Leatherback Sea Turtle" },
                    { 3, "Loggerhead Sea Turtle" },
                    { 4, "Kemp's Ridley Sea Turtle" },
                    { 5, "Green Sea Turtle" }
                });

            // Six rows matching WhaleSpeciesConfiguration; the next whale inserted without an Id
            // gets 7, since AUTOINCREMENT moves past the largest Id in use, here 6.
            migrationBuilder.InsertData(
                table: "WhaleSpecies",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Unidentified Whale Species" },
                    { 2, "Fin Whale" },
                    { 3, "Humpback Whale" },
                    { 4, "Minke Whale" },
                    { 5, "North Atlantic Right Whale" },
                    { 6, "Sperm Whale" }
                });

            // Each unique species Name index uses SQLite's BINARY collation, so Albatross and
            // albatross count as different names. SQLite also treats NULLs as distinct in a unique
            // index, and Name is nullable, so several rows with a NULL Name are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_BirdSpecies_Name",
                table: "BirdSpecies",
                column: "Name",
                unique: true);

            // The ProjectId indexes on BoundaryAreas, GuardAreas, ProjectPoints and SurveyLines
            // let SQLite find a project's rows, both for queries and for a cascading delete,
            // without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_BoundaryAreas_ProjectId",
                table: "BoundaryAreas",
                column: "ProjectId");

            // Serves lookups by project, which the composite key led by ClientId does not.
            migrationBuilder.CreateIndex(
                name: "IX_ClientProject_ProjectId",
                table: "ClientProject",
                column: "ProjectId");

            // ClientProjectUsers gets one index for each of its two foreign key columns, this one
            // and the next.
            migrationBuilder.CreateIndex(
                name: "IX_ClientProjectUsers_ClientId",
                table: "ClientProjectUsers",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientProjectUsers_ProjectId",
                table: "ClientProjectUsers",
                column: "ProjectId");

            // As for BirdSpecies, the index is unique, case-sensitive and lets NULL names repeat.
            migrationBuilder.CreateIndex(
                name: "IX_DolphinSpecies_Name",
                table: "DolphinSpecies",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GuardAreas_ProjectId",
                table: "GuardAreas",
                column: "ProjectId");

            // Unique on Key and UserId together: a second row with the same key for the same user
            // is refused, but since NULLs are distinct in a SQLite unique index, one user can hold
            // several rows with a NULL Key. Key leads this index, so a search by UserId alone
            // relies on the separate index below.
            migrationBuilder.CreateIndex(
                name: "IX_KeyValueSettings_Key_UserId",
                table: "KeyValueSettings",
                columns: new[] { "Key", "UserId" },
                unique: true);

            // Serves lookups and cascading deletes by UserId, which the Key-first composite index
            // cannot.
            migrationBuilder.CreateIndex(
                name: "IX_KeyValueSettings_UserId",
                table: "KeyValueSettings",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ProjectPoints_ProjectId",
                table: "ProjectPoints",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_SealSpecies_Name",
                table: "SealSpecies",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SurveyLines_ProjectId",
                table: "SurveyLines",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_TurtleSpecies_Name",
                table: "TurtleSpecies",
                column: "Name",
                unique: true);

            // Non-unique, from VesselHistoryConfiguration's HasIndex on MMSI; many history rows
            // can share one MMSI.
            migrationBuilder.CreateIndex(
                name: "IX_VesselHistory_MMSI",
                table: "VesselHistory",
                column: "MMSI");

            // The last index of Up, on the six whale names seeded above, which are all distinct,
            // so the index is created without conflict.
            migrationBuilder.CreateIndex(
                name: "IX_WhaleSpecies_Name",
                table: "WhaleSpecies",
                column: "Name",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops all 28 tables Up made, and SQLite removes each table's indexes and rows
            // with it. Tables holding foreign keys into Clients, Users or Projects go before those
            // three, which are dropped last, so no drop removes a table that a remaining table
            // still points at.
            migrationBuilder.DropTable(
                name: "BirdSpecies");

            // BoundaryAreas goes here, well before Projects, which its cascading foreign key
            // references.
            migrationBuilder.DropTable(
                name: "BoundaryAreas");

            // Both link tables are dropped before Clients and Projects, the tables their foreign
            // keys point at.
            migrationBuilder.DropTable(
                name: "ClientProject");

            migrationBuilder.DropTable(
                name: "ClientProjectUsers");

            migrationBuilder.DropTable(
                name: "Communications");

            migrationBuilder.DropTable(
                name: "DolphinSpecies");

            migrationBuilder.DropTable(
                name: "EmailAddresses");

            migrationBuilder.DropTable(
                name: "FishingGear");

            migrationBuilder.DropTable(
                name: "GuardAreas");

            migrationBuilder.DropTable(
                name: "HealthSafetyEnvironmentEvents");

            // KeyValueSettings goes before Users, the table its cascading key points at.
            migrationBuilder.DropTable(
                name: "KeyValueSettings");

            migrationBuilder.DropTable(
                name: "LoggedVessels");

            migrationBuilder.DropTable(
                name: "ProjectPoints");

            migrationBuilder.DropTable(
                name: "SealSpecies");

            migrationBuilder.DropTable(
                name: "SerialPortConnections");

            migrationBuilder.DropTable(
                name: "SurveyLines");

            migrationBuilder.DropTable(
                name: "TcpSocketConnections");

            migrationBuilder.DropTable(
                name: "Trips");

            migrationBuilder.DropTable(
                name: "TurtleSpecies");

            migrationBuilder.DropTable(
                name: "VesselHistory");

            migrationBuilder.DropTable(
                name: "Vessels");

            migrationBuilder.DropTable(
                name: "VesselStatuses");

            migrationBuilder.DropTable(
                name: "WeatherEvents");

            migrationBuilder.DropTable(
                name: "WhaleSpecies");

            migrationBuilder.DropTable(
                name: "Wildlife");

            // The three principal tables close Down once no remaining table references them.
            migrationBuilder.DropTable(
                name: "Clients");

            migrationBuilder.DropTable(
                name: "Users");

            migrationBuilder.DropTable(
                name: "Projects");
        }
    }
}
