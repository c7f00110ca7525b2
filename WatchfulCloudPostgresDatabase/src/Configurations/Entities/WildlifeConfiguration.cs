using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Wildlife;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class WildlifeConfiguration : IUserLoggableConfiguration<Wildlife>
{
    public override void Configure(EntityTypeBuilder<Wildlife> builder)
    {
        base.Configure(builder);
        // An insert that leaves this at 0 gets 1 from the database, as for fishing gear.
        builder.Property(w => w.ServerVersionNumber).IsRequired().HasDefaultValue(1);
        // Enums are stored by name, so renaming a member breaks existing rows.
        builder.Property(w => w.WildlifeType).HasConversion<string>();
        builder.Property(w => w.DirectionOfTravel).HasConversion<string>();
        builder.Property(w => w.WildlifeAction).HasConversion<string>();
    }
}
