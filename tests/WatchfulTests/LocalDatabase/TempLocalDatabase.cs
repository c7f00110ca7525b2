using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using WatchfulLocalSqliteDatabase;

namespace WatchfulTests.LocalDatabase;

/// <summary>
/// A fresh local database file for one test; each context migrates it as the app's do.
/// </summary>
public sealed class TempLocalDatabase : IDbContextFactory<LocalSqliteDbContext>, IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"watchful-{Guid.NewGuid():N}.db3");

    public LocalSqliteDbContext CreateDbContext() => new(Path);

    public ILogger<T> Logger<T>() => NullLogger<T>.Instance;

    public void Dispose()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(Path);
    }
}
