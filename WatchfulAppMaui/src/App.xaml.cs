/*
 * Starts the app: the constructor wires the crash-log handler, builds the shell around the
 * resolved AppViewModel and subscribes to Windows color changes. OnStart keeps one running
 * instance through a named system mutex, logs the start and applies the theme. UpdateAppTheme
 * serves both the start and each later color change.
 */
using CommunityToolkit.Maui.Alerts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Windows.UI.ViewManagement;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulModels.Utilities;

namespace WatchfulAppMaui;

public partial class App : Application
{
    private const string appName = "WatchfulApp";
    private readonly IServiceProvider serviceProvider;
    private readonly IConfiguration configuration;
    private UISettings? windowsUiSettings;
    /// <summary>
    /// Static so the mutex object stays referenced for the life of the process while it owns the
    /// name.
    /// </summary>
    private static Mutex? appMutex = null;

    public App(IServiceProvider serviceProvider, IConfiguration configuration)
    {
        MauiExceptions.UnhandledException += MauiExceptions_UnhandledException;
        InitializeComponent();

        AppViewModel appViewModel = serviceProvider.GetRequiredService<AppViewModel>();
        MainPage = new AppShell(appViewModel);

        this.serviceProvider = serviceProvider;
        this.configuration = configuration;

        windowsUiSettings = new UISettings();
        windowsUiSettings.ColorValuesChanged += WindowsUiSettings_ColorValuesChanged;
    }

    protected override void OnStart()
    {
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        // Asks for initial ownership of a system-wide mutex named appName; createdNew is false
        // when another process already created it, and this instance then quits.
        appMutex = new Mutex(true, appName, out var createdNew);
        // prevent multiple instances
        if (!createdNew)
        {
            Toast.Make("Application is already running.", duration: CommunityToolkit.Maui.Core.ToastDuration.Short, textSize: 14).Show();
            Application.Current?.Quit();
        }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        base.OnStart();

        serviceProvider.GetRequiredService<ILogger<App>>().LogInformation("[APP_START] - WatchfulApp starting...");
        // Applies the theme once at start, because ColorValuesChanged fires only on later changes;
        // the settings object comes from the constructor.
        UpdateAppTheme(windowsUiSettings!);
    }

    private void WindowsUiSettings_ColorValuesChanged(UISettings sender, object args)
    {
        UpdateAppTheme(sender);
    }

    private static void UpdateAppTheme(UISettings sender)
    {
        var uiBackgroundColor = sender.GetColorValue(UIColorType.Background);
        // Setting UserAppTheme changes UI state, so the update is queued to the main thread in
        // case the color event arrives on another thread.
        MainThread.BeginInvokeOnMainThread(() =>
            {
                if (Current is not null)
                {
                    // A black background (R of 0) selects Dark; any other red value, such as 255
                    // for white, selects Light.
                    Current.UserAppTheme = uiBackgroundColor.R == 0 ? AppTheme.Dark : AppTheme.Light;
                }
            });
    }

    private void MauiExceptions_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = e.ExceptionObject;
        if (exception is Exception ex)
        {
            CrashLogger.WriteExceptionToCrashLog(ex);
        }
    }
}
