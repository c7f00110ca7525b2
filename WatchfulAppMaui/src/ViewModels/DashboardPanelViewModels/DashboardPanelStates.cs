namespace WatchfulAppMaui.ViewModels.DashboardPanelViewModels;

/// <summary>
/// How a dashboard panel stands; each state has its background colour.
/// </summary>
public enum DashboardPanelStates
{
    Inactive,
    Ok,
    Warning,
    Danger
}
