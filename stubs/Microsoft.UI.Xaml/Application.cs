// Stand-in for WinUI's Microsoft.UI.Xaml.Application (the Windows App SDK, not available here): the
// running head's application object, which reports exceptions left unhandled on its UI thread.
// The host stand-in (stubs/WatchfulHost) raises UnhandledException for those.
namespace Microsoft.UI.Xaml;

public class Application
{
    public static Application Current { get; } = new();

    public event EventHandler<UnhandledExceptionEventArgs>? UnhandledException;

    public void RaiseUnhandledException(Exception exception) =>
        UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(exception));
}

public class UnhandledExceptionEventArgs(Exception exception) : EventArgs
{
    public Exception Exception { get; } = exception;
}
