/*
 * Maps a SurveyLine on top of the base project-area mapping, storing its line and two optional
 * buffer zones as WKT text, which one shared WKTReader parses back on read.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

/// <summary>
/// Stores a survey line and its optional buffer zones as WKT text, like a guard area.
/// </summary>
public class SurveyLineConfiguration : BaseProjectAreaConfiguration<SurveyLine>
{
	private WKTReader wktReader = new WKTReader();

	public override void Configure(EntityTypeBuilder<SurveyLine> builder)
	{
		base.Configure(builder);

		// The parsed geometry is cast to LineString, so stored text of any other geometry type
		// throws on read.
		builder.Property(g => g.Geometry).HasConversion(geom => geom.ToString(), geom => (NetTopologySuite.Geometries.LineString) wktReader.Read(geom));
		// A null buffer zone is written as a null column, not as text.
		builder.Property(g => g.OuterBufferZone).HasConversion(o => o == null ? null : o.ToString(), o => (NetTopologySuite.Geometries.Geometry) wktReader.Read(o));
		builder.Property(g => g.InnerBufferZone).HasConversion(i => i == null ? null : i.ToString(), i => (NetTopologySuite.Geometries.Geometry) wktReader.Read(i));
	}
}
