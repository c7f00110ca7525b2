using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;
using WatchfulModels.Connections;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

/// <summary>
/// Shared mapping of the stored stream connections. Connection is derived from the address, so
/// it is not stored.
/// </summary>
public class StreamConnectionConfiguration<T> : BaseModelConfiguration<T> where T : BaseModel, IStreamConnection
{
    public override void Configure(EntityTypeBuilder<T> builder)
    {
        base.Configure(builder);
        builder.Ignore(c => c.Connection);
    }
}
