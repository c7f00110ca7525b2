using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

/// <summary>
/// Only the vessel's own particulars are stored. Its track, outline and CPA results are worked
/// out live, and its history has a table of its own.
/// </summary>
public class VesselConfiguration : BaseModelConfiguration<Vessel>
{
    public override void Configure(EntityTypeBuilder<Vessel> builder)
    {
        base.Configure(builder);
        builder.Ignore(v => v.VesselHistory);
        builder.Ignore(v => v.VesselShape);
        builder.Ignore(v => v.VesselCPA);
        builder.Ignore(v => v.GuardAreaCPA);
        builder.Ignore(v => v.ActiveAreaDistanceBearing);
        builder.Property(v => v.SyncState).HasConversion<string>();
    }
}
