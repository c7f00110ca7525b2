/*
 * Maps TcpSocketConnection with the shared stream-connection mapping alone, so its Connection
 * property gets no column and nothing else is added.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

public class TcpSocketConnectionConfiguration : StreamConnectionConfiguration<TcpSocketConnection>
{
    public override void Configure(EntityTypeBuilder<TcpSocketConnection> builder)
    {
        base.Configure(builder);
    }
}
