namespace WatchfulTests.App;

/// <summary>
/// Runs a page's command on the app's main thread, as a tap does, and returns the dialogs it
/// showed ("Title: message").
/// </summary>
public static class Ui
{
    public static async Task<string[]> Tap(this RunningApp app, Func<Task> command)
    {
        var before = app.Host.Dialogs.Shown.Count;
        await app.OnMainThread(command);
        return app.Host.Dialogs.Shown.Skip(before).ToArray();
    }

    public static Task<string[]> Tap(this RunningApp app, Action command) => app.Tap(() =>
    {
        command();
        return Task.CompletedTask;
    });

    public static void Set(this RunningApp app, Action change) => app.OnMainThread(() =>
    {
        change();
        return true;
    });
}
