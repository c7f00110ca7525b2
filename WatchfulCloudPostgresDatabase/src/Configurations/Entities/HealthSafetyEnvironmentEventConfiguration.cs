/*
 * Adds to the user-loggable mapping for HealthSafetyEnvironmentEvent, running the inherited setup
 * first and then storing HealthSafetyEnvironmentType as text.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities
{
    public class HealthSafetyEnvironmentEventConfiguration: IUserLoggableConfiguration<HealthSafetyEnvironmentEvent>
    {
        public override void Configure(EntityTypeBuilder<HealthSafetyEnvironmentEvent> builder)
        {
            base.Configure(builder);
            builder.Property(f => f.HealthSafetyEnvironmentType).HasConversion<string>();
        }
    }
}
