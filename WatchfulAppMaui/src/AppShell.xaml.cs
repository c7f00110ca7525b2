/*
 * Sets the shell's binding context to the shared view model and registers four detail pages as
 * named routes.
 */
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;

namespace WatchfulAppMaui
{
    public partial class AppShell : Microsoft.Maui.Controls.Shell
    {
        public AppShell(AppViewModel appViewModel)
        {
            InitializeComponent();
            BindingContext = appViewModel;
            
            // Each route name is the page's class name, so navigation strings must match it.
            Routing.RegisterRoute(nameof(ProjectMappingPage), typeof(ProjectMappingPage));
            Routing.RegisterRoute(nameof(ReportsPage), typeof(ReportsPage));
            Routing.RegisterRoute(nameof(SynchronizationPage), typeof(SynchronizationPage));
            Routing.RegisterRoute(nameof(EmailListPage), typeof(EmailListPage));
        }
    }
}
