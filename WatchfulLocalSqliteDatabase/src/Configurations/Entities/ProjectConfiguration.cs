/*
 * Links a project to its guard areas, survey lines, boundary areas and points after the base model
 * setup.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class ProjectConfiguration : BaseModelConfiguration<Project>
{
	public override void Configure(EntityTypeBuilder<Project> builder)
	{
		base.Configure(builder);

		// Each child type has a ProjectId foreign key, and WithOne() is called with no navigation,
		// so children reach their project only through that key.
		builder.HasMany<GuardArea>(p => p.GuardAreas).WithOne().HasForeignKey(g => g.ProjectId);
		builder.HasMany<SurveyLine>(p => p.SurveyLines).WithOne().HasForeignKey(g => g.ProjectId);
		builder.HasMany<BoundaryArea>(p => p.BoundaryAreas).WithOne().HasForeignKey(g => g.ProjectId);
		builder.HasMany<ProjectPoint>(p => p.ProjectPoints).WithOne().HasForeignKey(g => g.ProjectId);
	}
}
