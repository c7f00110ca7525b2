/*
 * Maps VesselHistory with the shared base mapping and adds a non-unique index on MMSI, so many
 * history rows can share one MMSI.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class VesselHistoryConfiguration : BaseModelConfiguration<VesselHistory>
{
    public override void Configure(EntityTypeBuilder<VesselHistory> builder)
    {
        base.Configure(builder);
        builder.HasIndex(h => h.MMSI);
    }
}
