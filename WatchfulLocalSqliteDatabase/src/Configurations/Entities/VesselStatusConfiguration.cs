/*
 * Maps VesselStatus on the logged-record base mapping: the status type is stored as its enum
 * member name, and StartDate and EndDate are written as UTC and read back tagged Utc.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class VesselStatusConfiguration : IUserLoggableConfiguration<VesselStatus>
{
    public override void Configure(EntityTypeBuilder<VesselStatus> builder)
    {
        base.Configure(builder);
        // Renaming a member changes the text stored from then on, and older rows keep the old
        // name.
        builder.Property(s => s.VesselStatusType).HasConversion<string>();
        builder.Property(s => s.StartDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
        builder.Property(s => s.EndDate)
            .HasConversion(d => d.HasValue ? d.Value.ToUniversalTime() : d, d => d.HasValue ? DateTime.SpecifyKind(d.Value, DateTimeKind.Utc) : d);
    }
}
