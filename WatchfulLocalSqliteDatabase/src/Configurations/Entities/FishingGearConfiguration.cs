/*
 * Builds on the inherited mapping for fishing gear, storing GearType as its enum name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class FishingGearConfiguration : IUserLoggableConfiguration<FishingGear>
{
    public override void Configure(EntityTypeBuilder<FishingGear> builder)
    {
        base.Configure(builder);
        builder.Property(f => f.GearType)
            .HasConversion<string>();
        // Rows inserted without a value get version 1, and the column is NOT NULL.
        builder.Property(f => f.ServerVersionNumber)
            .HasDefaultValue(1)
            .IsRequired(true);
    }
}
