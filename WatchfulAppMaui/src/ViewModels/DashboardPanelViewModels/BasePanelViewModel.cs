/*
 * Base for dashboard panels. Each subclass supplies a title, a description, a Shell route and a
 * PanelIsEnabled hook. The constructor subscribes to login status events, and each one sets
 * IsPanelEnabled from the user's logged-in state. The generated change callback calls
 * PanelIsEnabled whenever that flag switches to true. GoToPageAsync waits half a second, which can
 * be cancelled, and then navigates to ShellUrl. ChangePanelBackgroundColor maps a panel state to
 * the background color.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading;
using System.Threading.Tasks;
using WatchfulAppMaui.Helpers;
using WatchfulCore.EventHubs.AppEvents;
namespace WatchfulAppMaui.ViewModels.DashboardPanelViewModels;
public abstract partial class BasePanelViewModel : ObservableObject
{
    #region Constants

    private const double relayCommandDelaySeconds = 0.5;

    #endregion Constants

    #region Constructors

    /// <summary>
    /// The subscription is made before the derived constructor body runs, so the subclass's own
    /// fields and properties are not yet set at that point.
    /// </summary>
    public BasePanelViewModel(AppEventHub appEventHub)
    {
        this.appEventHub = appEventHub;
        appEventHub.Subscribe<LoggedInStatusChangedEvent>(e => HandleLoginAppEvent(((LoggedInStatusChangedEvent)e).UserState));
    }

    #endregion Constructors

    #region Observable Properties

    /// <summary>
    /// Starts with the same color that ChangePanelBackgroundColor uses for the Ok state.
    /// </summary>
    [ObservableProperty] private Microsoft.Maui.Graphics.Color backgroundColor = ApplicationWrapper.TryGetColor("Primary", Microsoft.Maui.Graphics.Colors.Black);
    [ObservableProperty] private bool isPanelButtonEnabled = true;
    /// <summary>
    /// Starts true, so a first logged-in event changes nothing and does not call PanelIsEnabled.
    /// Only a later change from false to true does.
    /// </summary>
    [ObservableProperty] private bool isPanelEnabled = true;
    [ObservableProperty] private string statusText = string.Empty;
    [ObservableProperty] private string warningText = string.Empty;

    #endregion Observable Properties

    #region Abstract Properties

    public abstract string PanelTitle { get; init; }
    public abstract string PanelDescription { get; init; }
    public abstract string ShellUrl { get; init; }
    #endregion Abstract Properties
    #region Abstract Methods

    protected abstract void PanelIsEnabled();
    #endregion Abstract Methods
    #region Public Methods

    private void HandleLoginAppEvent(WatchfulModels.UserState userState)
    {
        IsPanelEnabled = userState.IsLoggedIn;
    }
    [RelayCommand]
    public async Task GoToPageAsync(CancellationToken cancellationToken)
    {
        // If the token is cancelled during the delay, Task.Delay throws TaskCanceledException and
        // the navigation is skipped.
        await Task.Delay(System.TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        await Shell.Current.GoToAsync(ShellUrl);
    }
    #endregion Public Methods
    private readonly AppEventHub appEventHub;

    /// <summary>
    /// Generated setters call this only when the value actually changes, and only a change to true
    /// reaches PanelIsEnabled.
    /// </summary>
    partial void OnIsPanelEnabledChanged(bool value)
    {
        if (value)
        {
            PanelIsEnabled();
        }
    }

    #region Protected Methods

    protected void ChangePanelBackgroundColor(DashboardPanelStates dashboardPanelState)
    {
        // Any state without a case leaves the current color as it is.
        switch (dashboardPanelState)
        {
            case DashboardPanelStates.Inactive:
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Gray;
                break;

            case DashboardPanelStates.Ok:
                BackgroundColor = ApplicationWrapper.TryGetColor("Primary", Microsoft.Maui.Graphics.Colors.Black);
                break;

            case DashboardPanelStates.Warning:
                BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGoldenrodYellow;
                break;

            case DashboardPanelStates.Danger:
                BackgroundColor = Microsoft.Maui.Graphics.Colors.PaleVioletRed;
                break;

            default:
                break;
        }
    }

    #endregion Protected Methods
}
