/*
 * Gives every user-loggable entity shared column rules after the base model setup: not deleted,
 * not yet synchronised, and timestamped in UTC by default.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class IUserLoggableConfiguration<T> : BaseModelConfiguration<T> where T : BaseModel, 
                                                                               IUserLoggable
{
	public override void Configure(EntityTypeBuilder<T> builder)
	{
		base.Configure(builder);

		builder.Property(x => x.Deleted).HasDefaultValue(false);
		// SQLite's datetime('now') fills DateTime with the current UTC time when an insert leaves
		// it unset.
		builder.Property(x => x.DateTime).HasDefaultValueSql("datetime('now')");
		builder.Property(f => f.SyncState).HasDefaultValue(SyncState.NotSynchronized).HasConversion<string>();
		// Values are made UTC before saving, and on load are marked as UTC, because the stored
		// value carries no DateTimeKind.
		builder.Property(x => x.DateTime).HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
	}
}
