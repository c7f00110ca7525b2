/*
 * Dashboard panel with a fixed title, description and the route "ProjectMappingPage". Its
 * PanelIsEnabled hook is empty, so enabling it only has the base class effects.
 */
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulAppMaui.ViewModels.DashboardPanelViewModels;

public class ProjectMappingPanelViewModel : BasePanelViewModel
{
    public ProjectMappingPanelViewModel(AppEventHub appEventHub) : base(appEventHub)
    {
        PanelTitle = "Project Mapping";
        PanelDescription = "Export Plotter Files";
        ShellUrl = "ProjectMappingPage";
    }

    /// <summary>
    /// Init accessors let these overrides be set only in constructors or object initializers, which
    /// the constructor above does.
    /// </summary>
    public override string PanelTitle { get; init; }
    public override string PanelDescription { get; init; }
    public override string ShellUrl { get; init; }
    protected override void PanelIsEnabled()
    {
    }
}
