// Stand-in for the Windows head (WatchfulAppMaui/src/WinUI, a MauiWinUIApplication), which
// cannot build here: it does the head's part and no more. It gives the app a UI thread dispatcher,
// calls MauiProgram.CreateMauiApp(), creates the App's window, raises what the platform raises at
// start (the window created and activated, App.OnStart, the first tab's page appearing and
// loaded), answers its dialogs, supplies its file picker, browser and clipboard, prints the app's
// log lines, and runs until it is stopped (Ctrl+C or SIGTERM).
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using WatchfulAppMaui;
using WatchfulHost;

var stopped = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();

var host = HostedApp.Start();
Console.WriteLine("[HOST] The app is running; Ctrl+C stops it.");
stopped.Wait();
host.Stop();

namespace WatchfulHost
{
    /// <summary>
    /// The app as the Windows head runs it.
    /// </summary>
    public sealed class HostedApp
    {
        public required MauiApp MauiApp { get; init; }
        public required Microsoft.Maui.Controls.Application Application { get; init; }
        public required Window Window { get; init; }
        public required Page FirstPage { get; init; }
        public required HostDispatcher Dispatcher { get; init; }
        public required HostDialogs Dialogs { get; init; }
        public required HostEssentials Essentials { get; init; }

        public static HostedApp Start(Action<string>? logLine = null)
        {
            logLine ??= Console.WriteLine;
            var dispatcher = new HostDispatcher();
            DispatcherProvider.SetCurrent(dispatcher);
            var essentials = new HostEssentials(logLine);
            essentials.SetAsDefaults();

            return dispatcher.Invoke(() =>
            {
                var mauiApp = MauiProgram.CreateMauiApp();
                var log = mauiApp.Services.GetRequiredService<ObservableLog>();
                log.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(ObservableLog.LogLines))
                        logLine(log.LogLines.TrimEnd().Split(Environment.NewLine).Last());
                };

                var application = (Microsoft.Maui.Controls.Application)mauiApp.Services.GetRequiredService<IApplication>();
                var dialogs = new HostDialogs(logLine);
                var mauiContext = new MauiContext(dialogs.Services(mauiApp.Services));
                var window = (Window)((IApplication)application).CreateWindow(new ActivationState(mauiContext));
                window.Handler = new HostWindowHandler(mauiContext);
                // The window's page gets a handler too, which is when MAUI wires the dialogs.
                window.Page!.Handler = new HostWindowHandler(mauiContext);
                ((IWindow)window).Created();
                ((IWindow)window).Activated();
                Invoke(application, "SendStart");

                // The first tab's page, made by the Shell from its content template.
                var shell = (Shell)window.Page!;
                var content = shell.CurrentItem.CurrentItem.CurrentItem;
                var page = ((IShellContentController)content).GetOrCreateContent();
                // With the window's handler in place the page raises Loaded itself as it joins the
                // window.
                Invoke(page, "SendAppearing");
                if (!page.IsLoaded)
                    Invoke(page, "SendLoaded");

                return new HostedApp { MauiApp = mauiApp, Application = application, Window = window, FirstPage = page, Dispatcher = dispatcher, Dialogs = dialogs, Essentials = essentials };
            });
        }

        public void Stop() => Dispatcher.Invoke(() =>
        {
            ((IWindow)Window).Destroying();
            return true;
        });

        private static void Invoke(object target, string method)
        {
            for (var type = target.GetType(); type is not null; type = type.BaseType)
                if (type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes) is { } found)
                {
                    found.Invoke(target, null);
                    return;
                }
        }
    }
}
