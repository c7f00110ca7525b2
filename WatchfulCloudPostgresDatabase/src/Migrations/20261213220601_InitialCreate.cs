/*
 * Builds the whole cloud schema in one step. Up enables the PostGIS and uuid-ossp extensions,
 * creates the client, project and logging tables and the four project-area tables that hang off
 * Projects, seeds one default client, one default project and the link between them, and indexes
 * each ProjectId foreign key. Tables with no foreign keys come first, and the area tables and
 * ClientProject follow Projects, because a constraint can only name a table that already exists.
 * Down drops the tables so that children go before Clients and Projects. Column defaults and
 * computed columns match the entity configurations, such as enums kept as text and buffers
 * computed by the database.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using NetTopologySuite.Geometries;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace WatchfulCloudPostgresDatabase.src.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Runs before any table is created, because the geometry column types and the PostGIS
            // functions used below (ST_Buffer, ST_AsEWKT, the geography cast) exist only once
            // postgis is installed.
            migrationBuilder.AlterDatabase()
                .Annotation("Npgsql:PostgresExtension:postgis", ",,")
                .Annotation("Npgsql:PostgresExtension:uuid-ossp", ",,");

            // Clients key on an integer identity. IdentityByDefault lets an insert supply its own
            // Id, as the seed row below does with 1, and otherwise takes the next value.
            // CreatedDate and ModifiedDate default to the current UTC wall-clock time, stored
            // without a time zone, so the zone is known only by agreement with the code that reads
            // them.
            migrationBuilder.CreateTable(
                name: "Clients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Id is the column that ClientProject.ClientId references.
                    table.PrimaryKey("PK_Clients", x => x.Id);
                });

            // Like every Guid-keyed table here, Communications has no default on Guid, so each
            // insert must bring its own. DateTime, SyncState and Deleted carry the user-loggable
            // defaults: the current UTC time, the text NotSynchronized and false. ClientId and
            // ProjectId are plain integers with no foreign key, so the database accepts any number
            // in them. CommunicationType and CallType are required text columns, holding enum
            // names.
            migrationBuilder.CreateTable(
                name: "Communications",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    CommunicationType = table.Column<string>(type: "text", nullable: false),
                    CallType = table.Column<string>(type: "text", nullable: false),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid alone, so a second insert with the same Guid fails
                    // rather than updating the row.
                    table.PrimaryKey("PK_Communications", x => x.Guid);
                });

            // Fishing gear keeps two positions, Latitude/Longitude and
            // VesselLatitude/VesselLongitude, plus Bearing and Distance, all required.
            // MeasurementUnit is an integer column, unlike the text enum columns, so it stores a
            // number and not a name. ServerVersionNumber defaults to 1, so an insert that leaves
            // it unset gets 1. VesselName and Description are the only optional columns.
            migrationBuilder.CreateTable(
                name: "FishingGear",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    GearType = table.Column<string>(type: "text", nullable: false),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    VesselLatitude = table.Column<double>(type: "double precision", nullable: false),
                    VesselLongitude = table.Column<double>(type: "double precision", nullable: false),
                    Bearing = table.Column<double>(type: "double precision", nullable: false),
                    Distance = table.Column<double>(type: "double precision", nullable: false),
                    MeasurementUnit = table.Column<int>(type: "integer", nullable: false),
                    VesselName = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    ServerVersionNumber = table.Column<int>(type: "integer", nullable: false, defaultValue: 1),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid; nothing else in the row is unique.
                    table.PrimaryKey("PK_FishingGear", x => x.Guid);
                });

            // HealthSafetyEnvironmentType is a required text column, so every row holds a type
            // name. Description is the only optional column.
            migrationBuilder.CreateTable(
                name: "HealthSafetyEnvironmentEvents",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    HealthSafetyEnvironmentType = table.Column<string>(type: "text", nullable: false),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_HealthSafetyEnvironmentEvents", x => x.Guid);
                });

            // Shape is a plain geometry column with no subtype or SRID, unlike the area tables'
            // geometry (…, 4326) columns, so the database accepts any geometry type and SRID here.
            // Name, Description and Shape are the only nullable columns. The Own* position, speed
            // and course columns sit beside the target's, and the three enum columns are text,
            // following the logged vessel configuration.
            migrationBuilder.CreateTable(
                name: "LoggedVessels",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    ThreatRating = table.Column<string>(type: "text", nullable: false),
                    TargetMethod = table.Column<string>(type: "text", nullable: false),
                    TypeOfVessel = table.Column<string>(type: "text", nullable: false),
                    Shape = table.Column<Polygon>(type: "geometry", nullable: true),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    OwnLatitude = table.Column<double>(type: "double precision", nullable: false),
                    OwnLongitude = table.Column<double>(type: "double precision", nullable: false),
                    TargetSpeedOverGround = table.Column<double>(type: "double precision", nullable: false),
                    TargetCourseOverGround = table.Column<double>(type: "double precision", nullable: false),
                    OwnSpeedOverGround = table.Column<double>(type: "double precision", nullable: false),
                    OwnCourseOverGround = table.Column<double>(type: "double precision", nullable: false),
                    DistanceToAsset = table.Column<double>(type: "double precision", nullable: false),
                    BearingToAsset = table.Column<double>(type: "double precision", nullable: false),
                    CpaToAsset = table.Column<double>(type: "double precision", nullable: false),
                    TcpaToAsset = table.Column<double>(type: "double precision", nullable: false),
                    KilometerPoints = table.Column<double>(type: "double precision", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    MMSI = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_LoggedVessels", x => x.Guid);
                });

            // Projects share Clients' integer identity key. ProjectOwner, Active and the UTC start
            // and end dates are required and have no default, so each insert must supply them, as
            // the seed row below does. Only CreatedDate and ModifiedDate are filled by the
            // database.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ContactNumber = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    ProjectOwner = table.Column<int>(type: "integer", nullable: false),
                    Active = table.Column<bool>(type: "boolean", nullable: false),
                    StartDateUTC = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDateUTC = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Id is the principal column for the ClientProject link and for the ProjectId
                    // foreign key of each of the four area tables.
                    table.PrimaryKey("PK_Projects", x => x.Id);
                });

            // StartDate is required and EndDate is nullable, so a row can hold a start with no end
            // yet. The Deleted, SyncState and DateTime defaults match the other user-logged
            // tables.
            migrationBuilder.CreateTable(
                name: "Trips",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_Trips", x => x.Guid);
                });

            // Vessel history has only the base timestamps plus position and motion: no DateTime,
            // SyncState, Deleted, ClientId or ProjectId. MMSI is the only column linking a row to
            // a vessel, and it has no foreign key, which fits the history configuration adding
            // nothing to the base mapping.
            migrationBuilder.CreateTable(
                name: "VesselHistory",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    SpeedOverGround = table.Column<double>(type: "double precision", nullable: false),
                    CourseOverGround = table.Column<double>(type: "double precision", nullable: false),
                    TrueHeading = table.Column<long>(type: "bigint", nullable: false),
                    MMSI = table.Column<long>(type: "bigint", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_VesselHistory", x => x.Guid);
                });

            // Vessels use the base mapping, not the user-loggable one, so DateTime and SyncState
            // have no database default and each insert must fill them. SyncState is still text
            // because the vessel configuration converts it by name, while Type, ShipType and
            // AlarmState stay integers. Command, Message, CallSign and Name are nullable text, and
            // TargetNumber is the only nullable number. The properties the vessel configuration
            // ignores get no columns.
            migrationBuilder.CreateTable(
                name: "Vessels",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    Uid = table.Column<int>(type: "integer", nullable: false),
                    MessageType = table.Column<long>(type: "bigint", nullable: false),
                    IMONumber = table.Column<long>(type: "bigint", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    CourseOverGround = table.Column<double>(type: "double precision", nullable: false),
                    SpeedOverGround = table.Column<double>(type: "double precision", nullable: false),
                    Command = table.Column<string>(type: "text", nullable: true),
                    Message = table.Column<string>(type: "text", nullable: true),
                    CallSign = table.Column<string>(type: "text", nullable: true),
                    TrueHeading = table.Column<long>(type: "bigint", nullable: false),
                    ShipType = table.Column<int>(type: "integer", nullable: false),
                    DimensionToBow = table.Column<long>(type: "bigint", nullable: false),
                    DimensionToStern = table.Column<long>(type: "bigint", nullable: false),
                    DimensionToPort = table.Column<long>(type: "bigint", nullable: false),
                    DimensionToStarboard = table.Column<long>(type: "bigint", nullable: false),
                    AlarmState = table.Column<int>(type: "integer", nullable: false),
                    TargetNumber = table.Column<long>(type: "bigint", nullable: true),
                    IsOwnVessel = table.Column<bool>(type: "boolean", nullable: false),
                    IsARPA = table.Column<bool>(type: "boolean", nullable: false),
                    AreDimensionsUpdated = table.Column<bool>(type: "boolean", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    MMSI = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    SyncState = table.Column<string>(type: "text", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid; MMSI is not unique, so more than one row may carry the
                    // same MMSI.
                    table.PrimaryKey("PK_Vessels", x => x.Guid);
                });

            // TripGuid is a required uuid with no foreign key, so the database neither checks that
            // the trip exists nor removes statuses when a trip row goes. Like Trips, StartDate is
            // required and EndDate optional. VesselStatusType holds the enum name, as the vessel
            // status configuration sets.
            migrationBuilder.CreateTable(
                name: "VesselStatuses",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    TripGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    VesselStatusType = table.Column<string>(type: "text", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_VesselStatuses", x => x.Guid);
                });

            // The five wind and sea readings are required text columns holding enum names. Unlike
            // most logging tables, this one has no Description column.
            migrationBuilder.CreateTable(
                name: "WeatherEvents",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    WindStrength = table.Column<string>(type: "text", nullable: false),
                    WindDirection = table.Column<string>(type: "text", nullable: false),
                    SeaState = table.Column<string>(type: "text", nullable: false),
                    SeaSwell = table.Column<string>(type: "text", nullable: false),
                    SeaVisibility = table.Column<string>(type: "text", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_WeatherEvents", x => x.Guid);
                });

            // Species and Description are the only optional columns. ServerVersionNumber defaults
            // to 1, as for FishingGear; no other user-logged table has a version column.
            migrationBuilder.CreateTable(
                name: "Wildlife",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    WildlifeType = table.Column<string>(type: "text", nullable: false),
                    Species = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    DirectionOfTravel = table.Column<string>(type: "text", nullable: false),
                    Latitude = table.Column<double>(type: "double precision", nullable: false),
                    Longitude = table.Column<double>(type: "double precision", nullable: false),
                    OwnLatitude = table.Column<double>(type: "double precision", nullable: false),
                    OwnLongitude = table.Column<double>(type: "double precision", nullable: false),
                    WildlifeAction = table.Column<string>(type: "text", nullable: false),
                    LoggedByMmsi = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    ServerVersionNumber = table.Column<int>(type: "integer", nullable: false, defaultValue: 1),
                    SyncState = table.Column<string>(type: "text", nullable: false, defaultValue: "NotSynchronized"),
                    Deleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'")
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_Wildlife", x => x.Guid);
                });

            // The four area tables share one set of columns: name, description, an Active flag,
            // required start and end dates, owning client and project, Type and Color defaulting
            // to 0, and the two buffer distances in metres. Boundary areas keep the distances but
            // no computed buffer columns. Their Geometry is a nullable polygon in SRID 4326.
            migrationBuilder.CreateTable(
                name: "BoundaryAreas",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Active = table.Column<bool>(type: "boolean", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    Geometry = table.Column<Polygon>(type: "geometry (polygon, 4326)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_BoundaryAreas", x => x.Guid);
                    // Deleting a project deletes its boundary areas. This is the relation
                    // ProjectConfiguration declares with HasMany and WithOne on ProjectId.
                    // ClientId has no foreign key.
                    table.ForeignKey(
                        name: "FK_BoundaryAreas_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Join table linking clients and projects: only the two ids, with no Guid and no
            // timestamps.
            migrationBuilder.CreateTable(
                name: "ClientProject",
                columns: table => new
                {
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each client-project pair unique, so inserting the
                    // same pair twice fails. The key already starts with ClientId and serves
                    // lookups by client, so only ProjectId gets its own index below.
                    table.PrimaryKey("PK_ClientProject", x => new { x.ClientId, x.ProjectId });
                    // Removing a client removes its link rows but not the linked projects.
                    table.ForeignKey(
                        name: "FK_ClientProject_Clients_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Clients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Removing a project removes its link rows too, so a link never outlives
                    // either side.
                    table.ForeignKey(
                        name: "FK_ClientProject_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Guard areas add AreaNumber, AreaSubNumber and a start and end KP to the shared area
            // columns, and they are the only line geometries with computed buffers.
            // InnerBufferZone and OuterBufferZone are stored generated columns: PostgreSQL
            // recomputes them on each write of the row from Geometry cast to geography and the
            // matching metre column, and keeps the result as EWKT text. For example, a line with
            // InnerBufferZoneMeters 500 gets a polygon reaching about 500 metres out from it. A
            // null Geometry leaves both buffers null.
            migrationBuilder.CreateTable(
                name: "GuardAreas",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    AreaNumber = table.Column<int>(type: "integer", nullable: false),
                    AreaSubNumber = table.Column<int>(type: "integer", nullable: false),
                    StartKP = table.Column<double>(type: "double precision", nullable: false),
                    EndKP = table.Column<double>(type: "double precision", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Active = table.Column<bool>(type: "boolean", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    InnerBufferZone = table.Column<string>(type: "text", nullable: true, computedColumnSql: "ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), @\"InnerBufferZoneMeters\"))", stored: true),
                    OuterBufferZone = table.Column<string>(type: "text", nullable: true, computedColumnSql: "ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), @\"OuterBufferZoneMeters\"))", stored: true),
                    Geometry = table.Column<LineString>(type: "geometry (linestring, 4326)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_GuardAreas", x => x.Guid);
                    // Cascade: deleting a project deletes its guard areas.
                    table.ForeignKey(
                        name: "FK_GuardAreas_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Project points are single points in SRID 4326 and get three stored computed buffers:
            // the inner and outer ones from the metre columns, and GeometryBuffer at a fixed 6
            // metres. Each is recomputed whenever the row is written and read back through the
            // converters in the project point configuration. A row with no Geometry gets null in
            // all three.
            migrationBuilder.CreateTable(
                name: "ProjectPoints",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    GeometryBuffer = table.Column<string>(type: "text", nullable: true, computedColumnSql: "ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), 6))", stored: true),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Active = table.Column<bool>(type: "boolean", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    InnerBufferZone = table.Column<string>(type: "text", nullable: true, computedColumnSql: "ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), \"InnerBufferZoneMeters\"))", stored: true),
                    OuterBufferZone = table.Column<string>(type: "text", nullable: true, computedColumnSql: "ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), \"OuterBufferZoneMeters\"))", stored: true),
                    Geometry = table.Column<Point>(type: "geometry (point, 4326)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_ProjectPoints", x => x.Guid);
                    // Cascade: deleting a project deletes its points.
                    table.ForeignKey(
                        name: "FK_ProjectPoints_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Survey lines keep the two buffer distance columns but get no computed buffer
            // columns, since the survey line configuration ignores the buffer properties. Geometry
            // is a nullable linestring in SRID 4326.
            migrationBuilder.CreateTable(
                name: "SurveyLines",
                columns: table => new
                {
                    Guid = table.Column<Guid>(type: "uuid", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    ModifiedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false, defaultValueSql: "now() AT TIME ZONE 'UTC'"),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Active = table.Column<bool>(type: "boolean", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    ProjectId = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Color = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    InnerBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    OuterBufferZoneMeters = table.Column<double>(type: "double precision", nullable: false),
                    Geometry = table.Column<LineString>(type: "geometry (linestring, 4326)", nullable: true)
                },
                constraints: table =>
                {
                    // Primary key on Guid.
                    table.PrimaryKey("PK_SurveyLines", x => x.Guid);
                    // Cascade: deleting a project deletes its survey lines.
                    table.ForeignKey(
                        name: "FK_SurveyLines_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seeding runs only after every table exists. The default client gets Id 1 explicitly,
            // and CreatedDate and ModifiedDate come from the column defaults.
            migrationBuilder.InsertData(
                table: "Clients",
                columns: new[] { "Id", "Name" },
                values: new object[] { 1, "Default" });

            // The default project, Id 1, matching the HasData row in ProjectConfiguration. The
            // columns that row leaves unset take the values a new Project starts with: Active
            // false, empty text, owner 0 and the lowest DateTime value for both dates.
            migrationBuilder.InsertData(
                table: "Projects",
                columns: new[] { "Id", "Active", "ContactNumber", "Description", "EndDateUTC", "Name", "ProjectOwner", "StartDateUTC" },
                values: new object[] { 1, false, "", "", new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified), "Default", 0, new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified) });

            // Inserted last, because both foreign keys need the client and project rows above to
            // exist.
            migrationBuilder.InsertData(
                table: "ClientProject",
                columns: new[] { "ClientId", "ProjectId" },
                values: new object[] { 1, 1 });

            // Each ProjectId foreign key gets an index, so finding a project's rows, as the
            // cascade deletes from Projects do, needs no full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_BoundaryAreas_ProjectId",
                table: "BoundaryAreas",
                column: "ProjectId");

            // Covers lookups of a project's clients; lookups by client use the primary key.
            migrationBuilder.CreateIndex(
                name: "IX_ClientProject_ProjectId",
                table: "ClientProject",
                column: "ProjectId");

            // Index for loading or cascading a project's guard areas.
            migrationBuilder.CreateIndex(
                name: "IX_GuardAreas_ProjectId",
                table: "GuardAreas",
                column: "ProjectId");

            // Index for loading or cascading a project's points.
            migrationBuilder.CreateIndex(
                name: "IX_ProjectPoints_ProjectId",
                table: "ProjectPoints",
                column: "ProjectId");

            // Index for loading or cascading a project's survey lines.
            migrationBuilder.CreateIndex(
                name: "IX_SurveyLines_ProjectId",
                table: "SurveyLines",
                column: "ProjectId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops children first: the area tables and ClientProject go before Clients and
            // Projects, which go last because foreign keys point at them. Dropping a table also
            // drops its indexes and constraints, so no index is dropped separately. The extensions
            // enabled in Up stay installed.
            migrationBuilder.DropTable(
                name: "BoundaryAreas");

            // Must go before both Clients and Projects, since it references each of them.
            migrationBuilder.DropTable(
                name: "ClientProject");

            // The logging tables have no foreign keys, so where they fall in this order does not
            // matter.
            migrationBuilder.DropTable(
                name: "Communications");

            migrationBuilder.DropTable(
                name: "FishingGear");

            // References Projects, so it is dropped before Projects.
            migrationBuilder.DropTable(
                name: "GuardAreas");

            migrationBuilder.DropTable(
                name: "HealthSafetyEnvironmentEvents");

            migrationBuilder.DropTable(
                name: "LoggedVessels");

            // References Projects, so it is dropped before Projects.
            migrationBuilder.DropTable(
                name: "ProjectPoints");

            // References Projects, so it is dropped before Projects.
            migrationBuilder.DropTable(
                name: "SurveyLines");

            migrationBuilder.DropTable(
                name: "Trips");

            migrationBuilder.DropTable(
                name: "VesselHistory");

            migrationBuilder.DropTable(
                name: "Vessels");

            migrationBuilder.DropTable(
                name: "VesselStatuses");

            migrationBuilder.DropTable(
                name: "WeatherEvents");

            migrationBuilder.DropTable(
                name: "Wildlife");

            // Can be dropped only now that ClientProject, the one table referencing it, is gone.
            migrationBuilder.DropTable(
                name: "Clients");

            // Last, after every table that references it.
            migrationBuilder.DropTable(
                name: "Projects");
        }
    }
}
