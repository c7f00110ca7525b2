using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Configurations.Entities;

public class ProjectConfiguration : BaseModelConfiguration<Project>
{
    public override void Configure(EntityTypeBuilder<Project> builder)
    {
        base.Configure(builder);
        // Projects key on Id, like clients, since the ClientProject links and the areas' ProjectId
        // point at it.
        builder.Ignore(p => p.Guid)
                .HasKey(p => p.Id);
        // The project that the seeded ClientProject link points at.
        builder.HasData(new Project { Id = 1, Name = "Default" });

        builder.HasMany<GuardArea>(p => p.GuardAreas).WithOne().HasForeignKey(g => g.ProjectId);
        builder.HasMany<SurveyLine>(p => p.SurveyLines).WithOne().HasForeignKey(g => g.ProjectId);
        builder.HasMany<BoundaryArea>(p => p.BoundaryAreas).WithOne().HasForeignKey(g => g.ProjectId);
        builder.HasMany<ProjectPoint>(p => p.ProjectPoints).WithOne().HasForeignKey(g => g.ProjectId);
    }
}
