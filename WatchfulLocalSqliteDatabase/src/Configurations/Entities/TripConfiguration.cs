/*
 * Maps Trip on the logged-record base mapping, writing StartDate and EndDate as UTC and reading
 * them back marked as Utc.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class TripConfiguration : IUserLoggableConfiguration<Trip>
{
    public override void Configure(EntityTypeBuilder<Trip> builder)
    {
        base.Configure(builder);
        // On write a Local value is shifted to UTC; on read SpecifyKind only tags the stored text
        // value as Utc, with no shift.
        builder.Property(t => t.StartDate)
            .HasConversion(d => d.ToUniversalTime(), d => DateTime.SpecifyKind(d, DateTimeKind.Utc));
        // A null EndDate passes through unchanged both ways.
        builder.Property(t => t.EndDate)
            .HasConversion(d => d.HasValue ? d.Value.ToUniversalTime() : d, d => d.HasValue ? DateTime.SpecifyKind(d.Value, DateTimeKind.Utc) : d);
    }
}
