/*
 * Lays out the three dashboard tiles in a wrapping flex layout inside a scroll view. Each tile
 * gets its own panel view model, while the page binds only its title to DashboardViewModel.
 */
using CommunityToolkit.Maui.Markup;

using WatchfulAppMaui.CustomContentView;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.ViewModels.DashboardPanelViewModels;

namespace WatchfulAppMaui.Views;

/// <summary>
/// The dashboard tab: one tile each for reports, project mapping and synchronization, which open
/// their pages.
/// </summary>
public class DashboardPage : FooterPage
{
	public DashboardPage(DashboardViewModel dashboardViewModel,
		ReportsPanelViewModel reportsPanelViewModel,
		ProjectMappingPanelViewModel projectMappingPanelViewModel,
		SynchronizationPanelViewModel synchronizationPanelViewModel)
	{
		BindingContext = dashboardViewModel;
		this.Bind(TitleProperty, nameof(DashboardViewModel.Title));

		// Wrap moves tiles to a new row when the width runs out, and the ScrollView lets those
		// rows run past the screen.
		Content = new ScrollView
		{
			Content = new FlexLayout
			{
				Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap,
				Padding = 20,
				Children =
				{
					new DashboardPanel(reportsPanelViewModel).Margin(10),
					new DashboardPanel(projectMappingPanelViewModel).Margin(10),
					new DashboardPanel(synchronizationPanelViewModel).Margin(10)
				}
			}
		};
	}
}
