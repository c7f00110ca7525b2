/*
 * Log page view model with no state or commands of its own; it only forwards the injected user
 * state, stream reader manager and event hub, with its fixed title, to BaseViewModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulModels;

namespace WatchfulAppMaui.ViewModels;

public partial class LogViewModel : BaseViewModel
{
    private const string pageTitle = "Log View Model";

    public LogViewModel(
        UserState userState,
        DataStreamReaderManager dataStreamReaderManager, 
        AppEventHub appEventHub
        ) : base(userState: userState, dataStreamReaderManager: dataStreamReaderManager, appEventHub: appEventHub, pageTitle)
    {
    }
}
