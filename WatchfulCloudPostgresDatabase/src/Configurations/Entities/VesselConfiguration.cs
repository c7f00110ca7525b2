using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class VesselConfiguration : BaseModelConfiguration<Vessel>
{
    public override void Configure(EntityTypeBuilder<Vessel> builder)
    {
        base.Configure(builder);
        // Track, outline, CPA and distance to the active area are worked out live and not stored.
        builder.Ignore(v => v.VesselHistory)
                .Ignore(v => v.VesselShape)
                .Ignore(v => v.VesselCPA)
                .Ignore(v => v.GuardAreaCPA)
                .Ignore(v => v.ActiveAreaDistanceBearing);
        // Nothing sets Message, so it is stored as null.
        builder.Property(v => v.Message).IsRequired(false);
        // Stored as the enum name, so renaming a member breaks existing rows.
        builder.Property(v => v.SyncState).HasConversion<string>();
    }
}
