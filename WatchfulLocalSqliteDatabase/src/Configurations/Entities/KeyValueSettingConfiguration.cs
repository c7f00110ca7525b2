/*
 * Configures key-value settings after the base model setup.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Settings;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class KeyValueSettingConfiguration : BaseModelConfiguration<KeyValueSetting>
{
	public override void Configure(EntityTypeBuilder<KeyValueSetting> builder)
	{
		base.Configure(builder);

		// The User navigation is left unmapped.
		builder.Ignore(k => k.User);

		// The unique index permits at most one row per Key and UserId pair.
		builder.HasIndex(k => new
		{
			k.Key, 
			k.UserId
		}).IsUnique();
	}
}
