/*
 * Reuses the base mapping for project areas but keys them on Guid and defaults Type and Color to
 * 0.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class BaseProjectAreaConfiguration<T> : BaseModelConfiguration<T> where T : BaseProjectArea
{
    public override void Configure(EntityTypeBuilder<T> builder)
    {
        base.Configure(builder);
        builder.Property(p => p.Type).HasDefaultValue(0);
        builder.Property(p => p.Color).HasDefaultValue(0);
        // This runs after base.Configure, so ignoring Id and keying on Guid overrides the base
        // key.
        builder.Ignore(b => b.Id);
        builder.HasKey(x => x.Guid);
    }
}
