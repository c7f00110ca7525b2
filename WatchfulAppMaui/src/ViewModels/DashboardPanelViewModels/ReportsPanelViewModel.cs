/*
 * Dashboard panel with a fixed title, description and the route "ReportsPage". Its PanelIsEnabled
 * hook is empty, so enabling it only has the base class effects.
 */
using WatchfulCore.EventHubs.AppEvents;
namespace WatchfulAppMaui.ViewModels.DashboardPanelViewModels;

public class ReportsPanelViewModel : BasePanelViewModel
{
    public ReportsPanelViewModel(AppEventHub appEventHub) : base(appEventHub)
    {
        PanelTitle = "Reports";
        PanelDescription = "Generate Reports and send them through Email";
        ShellUrl = "ReportsPage";
    }

    /// <summary>
    /// Init-only overrides are filled in by the constructor above and cannot be changed after
    /// construction.
    /// </summary>
    public override string PanelTitle { get; init; }
    public override string PanelDescription { get; init; }
    public override string ShellUrl { get; init; }
    protected override void PanelIsEnabled()
    {

    }
}
