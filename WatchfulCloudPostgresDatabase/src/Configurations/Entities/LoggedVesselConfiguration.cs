/*
 * Maps logged vessels with the user-loggable defaults, then stores three enum properties as their
 * names, giving the text columns ThreatRating, TargetMethod and TypeOfVessel.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class LoggedVesselConfiguration : IUserLoggableConfiguration<LoggedVessel>
{
    public override void Configure(EntityTypeBuilder<LoggedVessel> builder)
    {
        // Runs first so the shared defaults apply.
        base.Configure(builder);
        // Shape maps to a PostGIS geometry column. Enums are stored by name.
        builder.Property(lv => lv.ThreatRating).HasConversion<string>();
        builder.Property(lv => lv.TargetMethod).HasConversion<string>();
        builder.Property(lv => lv.TypeOfVessel).HasConversion<string>();
    }
}
