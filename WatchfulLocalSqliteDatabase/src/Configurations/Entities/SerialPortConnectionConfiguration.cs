/*
 * Maps serial port connections using only the inherited stream connection setup.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.ProjectAreas;
using WatchfulModels;
using System.Linq.Expressions;
using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class SerialPortConnectionConfiguration : StreamConnectionConfiguration<SerialPortConnection>
{
    public override void Configure(EntityTypeBuilder<SerialPortConnection> builder)
    {
		// No rules beyond the stream connection ones are added.
		base.Configure(builder);
	}
}
