using Microsoft.EntityFrameworkCore;
using WatchfulCloudPostgresDatabase;

namespace WatchfulTests.CloudDatabase;

/// <summary>
/// Hands the repositories contexts on the PostgreSQL server that WATCHFUL_CLOUD_DB names (.ci/run
/// starts it), with the schema brought up to date from the migration once per test run.
/// </summary>
public sealed class CloudDb : IDbContextFactory<CloudPostgresDbContext>
{
    public static readonly CloudDb Factory = new();

    static CloudDb()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WATCHFUL_CLOUD_DB")))
        {
            throw new InvalidOperationException("WATCHFUL_CLOUD_DB must name the local test database (see README).");
        }

        using var dbContext = new CloudPostgresDbContext();
        dbContext.Database.Migrate();
    }

    public CloudPostgresDbContext CreateDbContext() => new();

    /// <summary>Ids no earlier run has used, so runs never collide.</summary>
    public static int NewId() => Random.Shared.Next(1_000_000, int.MaxValue);

    public static async Task AddAsync(params object[] entities)
    {
        using var dbContext = Factory.CreateDbContext();
        dbContext.AddRange(entities);
        await dbContext.SaveChangesAsync();
    }
}
