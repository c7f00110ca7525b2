/*
 * Maps guard areas to SQLite by running the base project-area setup, defaulting IsActiveArea to
 * false, and storing each geometry as WKT text that one shared WKTReader parses back into geometry
 * objects.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class GuardAreaConfiguration : BaseProjectAreaConfiguration<GuardArea>
{
	private WKTReader wktReader = new WKTReader();

	public override void Configure(EntityTypeBuilder<GuardArea> builder)
	{
		base.Configure(builder);

		builder.Property(x => x.IsActiveArea).HasDefaultValue(false);

		// The route line is written with ToString and read back as a LineString, while buffer
		// zones keep a null check on write.
		builder.Property(g => g.Geometry).HasConversion(geom => geom.ToString(), geom => (NetTopologySuite.Geometries.LineString) wktReader.Read(geom));
		builder.Property(g => g.OuterBufferZone).HasConversion(o => o == null ? null : o.ToString(), o => (NetTopologySuite.Geometries.Geometry) wktReader.Read(o));
		builder.Property(g => g.InnerBufferZone).HasConversion(i => i == null ? null : i.ToString(), i => (NetTopologySuite.Geometries.Geometry) wktReader.Read(i));
	}
}
