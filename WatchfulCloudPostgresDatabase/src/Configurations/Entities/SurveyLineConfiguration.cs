using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class SurveyLineConfiguration : BaseProjectAreaConfiguration<SurveyLine>
{
    public override void Configure(EntityTypeBuilder<SurveyLine> builder)
    {
        base.Configure(builder);

        // Only guard areas have buffers computed in the database. Survey lines keep none.
        builder.Ignore(s => s.OuterBufferZone)
                .Ignore(s => s.InnerBufferZone);

        builder
            .Property(p => p.Geometry)
            .HasColumnType("geometry (linestring, 4326)");
    }
}
