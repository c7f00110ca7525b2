// Stand-in for the Windows head's UI thread dispatcher: MAUI on plain net10.0 has no platform
// dispatcher, and bindings and MainThread need one. Work sent to the "main thread" runs in order
// on one dedicated thread, as on a UI thread.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace WatchfulHost;

public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> queue = new();
    private readonly Thread thread;

    public HostDispatcher()
    {
        thread = new Thread(() =>
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                // Left unhandled on the UI thread, as WinUI reports it.
                catch (Exception ex) { Microsoft.UI.Xaml.Application.Current.RaiseUnhandledException(ex); }
            }
        }) { IsBackground = true, Name = "Main" };
        thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => queue.Add(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostTimer(this);

    public IDispatcher? GetForCurrentThread() => this;

    /// <summary>
    /// Runs work on the main thread and waits for it.
    /// </summary>
    public T Invoke<T>(Func<T> work)
    {
        if (!IsDispatchRequired)
            return work();
        var done = new TaskCompletionSource<T>();
        Dispatch(() =>
        {
            try { done.SetResult(work()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    private sealed class HostTimer(HostDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer? timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            timer = new Timer(_ =>
            {
                dispatcher.Dispatch(() => Tick?.Invoke(this, EventArgs.Empty));
                if (!IsRepeating)
                    Stop();
            }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
