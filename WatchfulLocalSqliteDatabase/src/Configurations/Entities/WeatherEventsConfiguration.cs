/*
 * Maps WeatherEvent on the logged-record base mapping, storing its wind strength, wind direction,
 * sea state, swell and visibility enums as text in the WeatherEvents TEXT columns.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class WeatherEventsConfiguration : IUserLoggableConfiguration<WeatherEvent>
{
    public override void Configure(EntityTypeBuilder<WeatherEvent> builder)
    {
        base.Configure(builder);
        // Enums are stored by member name, as for the other logged records.
        builder.Property(w => w.WindStrength).HasConversion<string>();
        builder.Property(w => w.WindDirection).HasConversion<string>();
        builder.Property(w => w.SeaState).HasConversion<string>();
        builder.Property(w => w.SeaSwell).HasConversion<string>();
        // Because member names are stored, renaming a member of any of these enums leaves older
        // rows holding the old name.
        builder.Property(w => w.SeaVisibility).HasConversion<string>();
    }
}
