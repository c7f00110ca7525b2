/*
 * Extends the base mapping for project-area types, giving Type and Color a database default of 0
 * once the base setup has run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class BaseProjectAreaConfiguration<T>:BaseModelConfiguration<T> where T:BaseProjectArea
{
    public override void Configure(EntityTypeBuilder<T> builder)
    {
        base.Configure(builder);
        builder
            .Property(x => x.Type)
            .HasDefaultValue(0);

        builder
            .Property(x => x.Color)
            .HasDefaultValue(0);

        // Restates the base rule that Id stays unmapped and Guid is the key.
        builder.Ignore(x => x.Id);

        builder.HasKey(x => (object)x.Guid);
    }

}
