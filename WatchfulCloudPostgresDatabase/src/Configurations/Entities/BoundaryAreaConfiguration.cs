/*
 * Maps boundary areas onto the shared project-area setup, keeping the activity flag and both
 * buffer zones out of the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.Geometries;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class BoundaryAreaConfiguration : BaseProjectAreaConfiguration<BoundaryArea>
{
    public override void Configure(EntityTypeBuilder<BoundaryArea> builder)
    {
        base.Configure(builder);
        builder.Ignore(x => x.IsActiveArea);
        
        builder.Ignore(b => b.OuterBufferZone)
                .Ignore(b=>b.InnerBufferZone);

        // PostGIS column restricted to polygons in SRID 4326, which is WGS 84 longitude and
        // latitude.
        builder
            .Property(p => p.Geometry)
            .HasColumnType("geometry (polygon, 4326)");
    }    
}
