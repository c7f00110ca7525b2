/*
 * Adds to the inherited mapping for communications by storing CommunicationType and CallType as
 * their enum names.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class CommunicationConfiguration : IUserLoggableConfiguration<Communication>
{
    private NetTopologySuite.IO.WKTReader wktReader = new NetTopologySuite.IO.WKTReader();

    public override void Configure(EntityTypeBuilder<Communication> builder)
    {
        base.Configure(builder);
        // The values are stored as names rather than numbers, so renaming an enum member leaves
        // old rows unreadable, while reordering members does no harm.
        builder.Property(c => c.CommunicationType)
            .HasConversion<string>();
        builder.Property(c => c.CallType)
            .HasConversion<string>();
    }
}
