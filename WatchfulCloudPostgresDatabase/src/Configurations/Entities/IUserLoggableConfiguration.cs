/*
 * Runs the base model mapping first, then adds the user-logged defaults. The logged-entity
 * configurations derive from this class and reach it through base.Configure.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

/// <summary>
/// Defaults shared by all user-logged records: not deleted, not synchronised, and timestamped in UTC.
/// </summary>
public class IUserLoggableConfiguration<T> : BaseModelConfiguration<T> where T : BaseModel, IUserLoggable
{
    public override void Configure(EntityTypeBuilder<T> builder)
    {
        base.Configure(builder);

        builder.Property(x => x.Deleted).HasDefaultValue(false);
        builder.Property(x => x.DateTime).HasDefaultValueSql("now() AT TIME ZONE 'UTC'");
        builder.Property(f => f.SyncState).HasDefaultValue(SyncState.NotSynchronized).HasConversion<string>();
        // Writes pass through ToUniversalTime and reads are marked Utc. A Local 14:00 in a UTC+2
        // zone is stored as 12:00 and read back as 12:00 Utc, while a Utc value is stored
        // unchanged.
        builder.Property(x => x.DateTime).HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
    }
}
