/*
 * Maps guard areas as WGS 84 linestrings whose inner and outer buffer zones PostgreSQL computes
 * and stores, then reads back into geometry objects through one shared WKT reader.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class GuardAreaConfiguration : BaseProjectAreaConfiguration<GuardArea>
{
    private WKTReader wktReader = new WKTReader();
    public override void Configure(EntityTypeBuilder<GuardArea> builder)
    {
        base.Configure(builder);
        builder.Ignore(x => x.IsActiveArea);

        // Casting to geography makes ST_Buffer measure its width in meters, and ST_AsEWKT saves
        // the result as text. With stored: true the value is kept in the row and recomputed when
        // Geometry or the width column changes.
        builder
            .Property(g => g.InnerBufferZone)
            .HasComputedColumnSql("ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), @\"InnerBufferZoneMeters\"))",stored:true);
        
        builder
            .Property(g => g.OuterBufferZone)
            .HasComputedColumnSql("ST_AsEWKT(ST_Buffer(geography(\"Geometry\"), @\"OuterBufferZoneMeters\"))",stored:true);

        // On write, the geometry's text form is stored and null stays null. On read, the stored
        // text is parsed back by the WKT reader.
        builder
            .Property(g => g.InnerBufferZone)
            .HasConversion<string>(
            InnerBufferZone => InnerBufferZone != null? InnerBufferZone.ToString():null,
            InnerBufferZone => wktReader.Read(InnerBufferZone));
        
        builder
            .Property(g => g.OuterBufferZone)
            .HasConversion<string>(
                OuterBufferZone => OuterBufferZone != null? OuterBufferZone.ToString():null,
                OuterBufferZone => wktReader.Read(OuterBufferZone));

        builder
            .Property(p => p.Geometry)
            .HasColumnType("geometry (linestring, 4326)") ;
    }
}
