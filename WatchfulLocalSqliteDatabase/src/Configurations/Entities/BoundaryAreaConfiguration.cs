/*
 * Maps boundary areas, storing the polygon geometry as WKT text and leaving the buffer zones
 * unmapped.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class BoundaryAreaConfiguration : BaseProjectAreaConfiguration<BoundaryArea>
{
    private WKTReader wktReader = new WKTReader();
    public override void Configure(EntityTypeBuilder<BoundaryArea> builder)
    {
        base.Configure(builder);
        builder.Property(x => x.IsActiveArea).HasDefaultValue(false);
        builder
            .Ignore(b => b.OuterBufferZone)
            .Ignore(b => b.InnerBufferZone);
        // The geometry is written via ToString as WKT and parsed back with the shared reader;
        // stored text that is not a polygon makes the cast throw on load.
        builder.Property(g => g.Geometry)
            .HasConversion(geom => geom.ToString(), geom => (Polygon)wktReader.Read(geom));
    }
}
