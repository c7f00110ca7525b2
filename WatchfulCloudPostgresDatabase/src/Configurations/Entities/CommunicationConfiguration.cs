/*
 * Adds to the user-loggable mapping for Communication by storing its CommunicationType and
 * CallType as text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class CommunicationConfiguration : IUserLoggableConfiguration<Communication>
{
    public override void Configure(EntityTypeBuilder<Communication> builder)
    {
        // Runs the inherited user-loggable setup before the conversions below.
        base.Configure(builder);
        builder.Property(c => c.CommunicationType).HasConversion<string>();
        builder.Property(c => c.CallType).HasConversion<string>();
    }
}
