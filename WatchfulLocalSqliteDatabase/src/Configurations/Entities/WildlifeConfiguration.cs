/*
 * Maps Wildlife on the logged-record base mapping: its type, direction of travel and action are
 * stored as enum member names, and ServerVersionNumber is a required column.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Wildlife;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class WildlifeConfiguration : IUserLoggableConfiguration<Wildlife>
{
    public override void Configure(EntityTypeBuilder<Wildlife> builder)
    {
        base.Configure(builder);
        builder.Property(w => w.WildlifeType).HasConversion<string>();
        builder.Property(w => w.DirectionOfTravel).HasConversion<string>();
        builder.Property(w => w.WildlifeAction).HasConversion<string>();
        // Rows inserted without a version start at 1, as for fishing gear.
        builder.Property(w => w.ServerVersionNumber)
            .HasDefaultValue(1)
            .IsRequired(true);
    }
}
