/*
 * Maps weather events with the shared user-loggable defaults, then converts the five wind and sea
 * readings to their names, which matches the five text columns of WeatherEvents.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class WeatherEventConfiguration : IUserLoggableConfiguration<WeatherEvent>
{
    public override void Configure(EntityTypeBuilder<WeatherEvent> builder)
    {
        // Must run first: it sets the Deleted, DateTime and SyncState defaults these rows rely on.
        base.Configure(builder);
        // Enums are stored by name, so renaming a member breaks existing rows.
        builder.Property(w => w.WindStrength).HasConversion<string>();
        builder.Property(w => w.WindDirection).HasConversion<string>();
        builder.Property(w => w.SeaState).HasConversion<string>();
        builder.Property(w => w.SeaSwell).HasConversion<string>();
        builder.Property(w => w.SeaVisibility).HasConversion<string>();
    }
}
