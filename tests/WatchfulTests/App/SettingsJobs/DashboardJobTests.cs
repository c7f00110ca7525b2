/*
 * Navigates the shell to the dashboard and runs each dashboard button's command in turn. After
 * each one it records the page on top of the navigation stack, then goes back. Finally it checks
 * that the settings tab routes resolve to their pages.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.Views;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class DashboardJobTests(RunningApp app)
{
    /// <summary>Goes to a tab's page as a tap on the tab does; the window shows its content.</summary>
    private async Task<Page> Open(Shell shell, string route)
    {
        // GoToAsync changes the shell's current item, and GetOrCreateContent then builds the page
        // a tap would show, so the test gets that page instance.
        await app.OnMainThread(() => shell.GoToAsync(route));
        return app.OnMainThread(() => ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent());
    }

    [Fact]
    public async Task TheDashboardsPanelsOpenTheirPages()
    {
        var shell = (Shell)app.Host.Window.Page!;
        var dashboard = Assert.IsType<DashboardPage>(await Open(shell, "//dashboardPage"));
        var buttons = ((IVisualTreeElement)dashboard).GetVisualTreeDescendants().OfType<Button>().ToList();

        var opened = new List<Type>();
        foreach (var button in buttons)
        {
            await app.OnMainThread(() => ((IAsyncRelayCommand)button.Command).ExecuteAsync(null));
            opened.Add(shell.CurrentItem.CurrentItem.Stack.Last().GetType());
            await app.OnMainThread(() => shell.GoToAsync(".."));
        }

        // The buttons are taken in visual-tree order, so the expected types follow their order on
        // the dashboard.
        Assert.Equal(new[] { typeof(ReportsPage), typeof(ProjectMappingPage), typeof(SynchronizationPage) }, opened);
        // The settings tab's pages each have their own route.
        Assert.IsType<StreamConnectionsPage>(await Open(shell, "//DatastreamConnectionsPage"));
        Assert.IsType<EmailListPage>(await Open(shell, "//emailListPage"));
        await Open(shell, "//MapPage");
    }
}
