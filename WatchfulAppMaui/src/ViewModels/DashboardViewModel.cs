/*
 * Dashboard page view model that adds nothing to BaseViewModel and only passes its fixed title to
 * the constructor.
 */
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;

namespace WatchfulAppMaui.ViewModels;

public class DashboardViewModel : BaseViewModel
{
    const string pageTitle = "Dashboard";

    public DashboardViewModel(UserState userState, DataStreamReaderManager dataStreamReaderManager, AppEventHub appEventHub) : base(userState, dataStreamReaderManager, appEventHub, "Dashboard")
    {
    }
}
