/*
 * Configures logged vessels by applying the user-loggable defaults, then storing the shape as WKT
 * text and three enum fields as strings.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NetTopologySuite.IO;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class LoggedVesselConfiguration : IUserLoggableConfiguration<LoggedVessel>
{
	WKTReader wktReader = new WKTReader();

	public override void Configure(EntityTypeBuilder<LoggedVessel> builder)
	{
		base.Configure(builder);

		// Shape is saved through ToString and parsed back as a Polygon.
		builder.Property(lv => lv.Shape).HasConversion(s => s.ToString(), s => (NetTopologySuite.Geometries.Polygon) wktReader.Read(s));

		// ThreatRating, TargetMethod and TypeOfVessel are stored as their enum names.
		builder.Property(lv => lv.ThreatRating).HasConversion<string>();
		builder.Property(lv => lv.TargetMethod).HasConversion<string>();
		builder.Property(lv => lv.TypeOfVessel).HasConversion<string>();
	}
}
