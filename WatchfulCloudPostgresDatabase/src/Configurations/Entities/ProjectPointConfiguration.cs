/*
 * Maps project points: a point geometry column plus three buffers that PostgreSQL computes and
 * stores as text. One WKTReader turns those buffers back into geometries on read.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class ProjectPointConfiguration : BaseProjectAreaConfiguration<ProjectPoint>
{
    /// <summary>
    /// Shared by the three read converters, each of which parses the stored text into a Geometry.
    /// </summary>
    private WKTReader wktReader = new WKTReader();
    public override void Configure(EntityTypeBuilder<ProjectPoint> builder)
    {
        base.Configure(builder);

        // As for guard areas, the database computes the buffers as EWKT text, in metres.
        // ProjectPointsRepository reads the same expressions.
        builder
            .Property(g => g.InnerBufferZone)
            .HasComputedColumnSql("ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), \"InnerBufferZoneMeters\"))", stored: true)
            .HasConversion<string>(i => i != null ? i.ToString() : null, i => wktReader.Read(i));

        builder
            .Property(g => g.OuterBufferZone)
            .HasComputedColumnSql("ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), \"OuterBufferZoneMeters\"))", stored: true)
            .HasConversion<string>(o => o != null ? o.ToString() : null, o => wktReader.Read(o));

        // A fixed 6-metre buffer, since casting to geography makes ST_Buffer take metres rather
        // than degrees. A null Geometry yields null text, which reaches the property as null.
        builder
            .Property(g => g.GeometryBuffer)
            .HasComputedColumnSql("ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), 6))", stored: true)
            .HasConversion<string>(b => b != null ? b.ToString() : null, b => wktReader.Read(b));

        // Pins the column to points in SRID 4326, so the database rejects a line, a polygon or
        // another SRID.
        builder
            .Property(p => p.Geometry)
            .HasColumnType("geometry (point, 4326)");
    }
}
