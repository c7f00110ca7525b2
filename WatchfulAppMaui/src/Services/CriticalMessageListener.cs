/*
 * Shows each critical message from the app event hub as an alert on the main page, once Start has
 * been called. Handling always moves onto the main thread. If the main page exists but has not
 * loaded yet, the handler waits one second on a background task and then runs again, repeating
 * until the page is loaded. If there is no main page, the event is dropped.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulAppMaui.Services;
public class CriticalMessageListener
{
    private readonly AppEventHub appEventHub;

    public CriticalMessageListener(AppEventHub appEventHub)
    {
        this.appEventHub = appEventHub;
    }

    public void Start()
    {
        // Nothing is shown for events raised before Start is called. Calling Start twice registers
        // the handler twice.
        appEventHub.Subscribe<CriticalMessageEvent>(e => HandleCriticalMessageEvent((CriticalMessageEvent)e));
    }

    private void HandleCriticalMessageEvent(CriticalMessageEvent e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (Application.Current?.MainPage is not null)
            {
                if (!Application.Current.MainPage.IsLoaded)
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000).ConfigureAwait(true);
                        HandleCriticalMessageEvent(e);
                    });
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(e.Title, e.Message, "Ok");
                }
            }
        });
    }
}
