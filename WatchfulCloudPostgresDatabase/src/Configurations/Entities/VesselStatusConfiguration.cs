/*
 * Maps vessel statuses with the shared user-loggable defaults, storing VesselStatusType by name in
 * a text column so that renaming a member breaks stored rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class VesselStatusConfiguration : IUserLoggableConfiguration<VesselStatus>
{
    public override void Configure(EntityTypeBuilder<VesselStatus> builder)
    {
        base.Configure(builder);
        builder.Property(v => v.VesselStatusType).HasConversion<string>();
    }
}
