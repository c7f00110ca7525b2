/*
 * Maps health, safety and environment events on top of the shared user-loggable setup.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class HealthSafetyEnvironmentEventConfiguration : IUserLoggableConfiguration<HealthSafetyEnvironmentEvent>
{
	public override void Configure(EntityTypeBuilder<HealthSafetyEnvironmentEvent> builder)
	{
		base.Configure(builder);

		// Stores the event type enum as its name text.
		builder.Property(f => f.HealthSafetyEnvironmentType).HasConversion<string>();
	}
}
