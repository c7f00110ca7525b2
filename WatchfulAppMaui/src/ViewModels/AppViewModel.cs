/*
 * An app-level view model that adds nothing to BaseViewModel; it passes the shared user state,
 * stream reader manager and event hub up with an empty page title.
 */
using System.Runtime.CompilerServices;
using WatchfulModels.Utilities.Measurements;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;

namespace WatchfulAppMaui.ViewModels;

public class AppViewModel : BaseViewModel
{
    public AppViewModel(UserState userState, DataStreamReaderManager dataStreamReaderManager, AppEventHub appEventHub) : base(userState, dataStreamReaderManager, appEventHub, string.Empty)
    {
    }
}
