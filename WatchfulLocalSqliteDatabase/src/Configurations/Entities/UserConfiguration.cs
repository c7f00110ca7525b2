using Microsoft.EntityFrameworkCore.Metadata.Builders;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Configurations.Entities;

/// <summary>
/// Settings rows find their user through their UserId by convention.
/// </summary>
public class UserConfiguration : BaseModelConfiguration<User>
{
    public override void Configure(EntityTypeBuilder<User> builder)
    {
        base.Configure(builder);
    }
}
