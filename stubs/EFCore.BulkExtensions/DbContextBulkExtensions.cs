// Stand-in for EFCore.BulkExtensions (not served here): only BulkInsertOrUpdateAsync, which the
// cloud repositories call. It hands on to EF Core itself: each entity is looked up by its primary
// key, then inserted when absent or has its stored row updated, and one SaveChanges writes them all
// inside whatever transaction the caller has opened.
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions;

public static class DbContextBulkExtensions
{
    public static async Task BulkInsertOrUpdateAsync<T>(this DbContext context, IList<T> entities) where T : class
    {
        var key = context.Model.FindEntityType(typeof(T))!.FindPrimaryKey()!;
        foreach (var entity in entities)
        {
            var entry = context.Entry(entity);
            var keyValues = key.Properties.Select(p => entry.Property(p.Name).CurrentValue).ToArray();
            var stored = await context.Set<T>().FindAsync(keyValues);
            if (stored is null)
            {
                context.Add(entity);
            }
            else if (!ReferenceEquals(stored, entity))
            {
                context.Entry(stored).CurrentValues.SetValues(entity);
            }
        }

        await context.SaveChangesAsync();
    }
}
