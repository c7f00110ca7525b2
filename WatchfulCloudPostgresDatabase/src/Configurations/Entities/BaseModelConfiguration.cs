/*
 * Shared Entity Framework Core mapping for every BaseModel subtype: Guid becomes the primary key
 * and is generated on add, Id is left unmapped, and both timestamps default to the server's
 * current UTC time.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class BaseModelConfiguration<T>: IEntityTypeConfiguration<T> where T: BaseModel
{
    public virtual void Configure(EntityTypeBuilder<T> builder)
    {

        builder.HasKey(x => (object)x.Guid);

        builder.Ignore(f => f.Id);


        builder.Property(x => x.Guid).ValueGeneratedOnAdd();

        builder.Property(x => x.CreatedDate).HasDefaultValueSql("now() AT TIME ZONE 'UTC'");

        builder.Property(x => x.ModifiedDate).HasDefaultValueSql("now() AT TIME ZONE 'UTC'");
        
        // Written values are converted to UTC and read values are marked Utc, so 10:00 local at
        // UTC+2 is stored and returned as 08:00 Utc.
        builder.Property(x => x.CreatedDate)
            .HasConversion(
                d => d.ToUniversalTime(),
                d => DateTime.SpecifyKind(d, DateTimeKind.Utc)
            );
        
        builder.Property(x => x.ModifiedDate)
            .HasConversion(
                d => d.ToUniversalTime(),
                d => DateTime.SpecifyKind(d, DateTimeKind.Utc)
            );
    }
}
