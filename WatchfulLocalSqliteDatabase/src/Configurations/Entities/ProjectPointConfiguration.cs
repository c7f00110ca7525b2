/*
 * Maps project points to SQLite after the base project-area setup by storing four geometry columns
 * as WKT text and parsing them back with one shared WKTReader.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using NetTopologySuite.Triangulate.QuadEdge;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class ProjectPointConfiguration : BaseProjectAreaConfiguration<ProjectPoint>
{
	WKTReader wktReader = new WKTReader();

	public override void Configure(EntityTypeBuilder<ProjectPoint> builder)
	{
		base.Configure(builder);
		
		// The point itself is written with ToString and read back as a Point.
		builder.Property(g => g.Geometry).HasConversion(geom => geom.ToString(), geom => (NetTopologySuite.Geometries.Point)wktReader.Read(geom));
		builder.Property(g => g.OuterBufferZone).HasConversion(o => o == null ? null : o.ToString(), o => (NetTopologySuite.Geometries.Geometry)wktReader.Read(o));
		builder.Property(g => g.InnerBufferZone).HasConversion(i => i == null ? null : i.ToString(), i => (NetTopologySuite.Geometries.Geometry)wktReader.Read(i));
		// GeometryBuffer uses the same null check as the buffer zones and comes back as a general
		// Geometry.
		builder.Property(g => g.GeometryBuffer).HasConversion(i => i == null ? null : i.ToString(), i => (NetTopologySuite.Geometries.Geometry)wktReader.Read(i));
	}
}
