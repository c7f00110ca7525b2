/*
 * Extends the user-loggable mapping for fishing gear with a required server version number and a
 * GearType stored as text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities
{
    public class FishingGearConfiguration : IUserLoggableConfiguration<FishingGear>
    {
        public override void Configure(EntityTypeBuilder<FishingGear> builder)
        {
            base.Configure(builder);
            // Rows inserted without a value get version 1 from the database.
            builder.Property(f => f.ServerVersionNumber).IsRequired().HasDefaultValue(1);
            builder.Property(f => f.GearType).HasConversion<string>();
        }
    }
}
