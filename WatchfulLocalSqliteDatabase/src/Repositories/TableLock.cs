namespace WatchfulLocalSqliteDatabase.Repositories;

/// <summary>
/// Lets one piece of work at a time use a table's shared context.
/// </summary>
public class TableLock
{
    private readonly SemaphoreSlim semaphore = new(1, 1);

    public async Task RunAsync(Func<Task> work)
    {
        await semaphore.WaitAsync();
        try
        {
            await work();
        }
        finally
        {
            semaphore.Release();
        }
    }

    public async Task<TResult> RunAsync<TResult>(Func<Task<TResult>> work)
    {
        await semaphore.WaitAsync();
        try
        {
            return await work();
        }
        finally
        {
            semaphore.Release();
        }
    }
}
