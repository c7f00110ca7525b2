/*
 * Base for map popup view models. It holds a header title and the current day, and keeps that day
 * in step with CurrentDayChangedEvent from the shared event hub. It closes the popup by writing a
 * close request to the hub. Subclasses choose what is selected, either from map coordinates or
 * from an existing entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulAppMaui.ViewModels.MapPopups;
public abstract partial class MapPopupViewModel : ObservableObject
{
    /// <summary>
    /// Description length bounds; SelectedCommunicationViewModel feeds them to its length rules.
    /// </summary>
    protected const uint minDescriptionChars = 2;
    protected const uint maxDescriptionChars = 400;
    [ObservableProperty]
    private string headerTitle;

    [ObservableProperty]
    private DateTime currentDay;
    protected readonly AppEventHub eventHub;

    public abstract void TrySetSelected(double latitude, double longitude);

    public abstract void TrySetSelected(WatchfulModels.Interfaces.IMapEntity entity);

    public MapPopupViewModel(AppEventHub appEventHub, string headerTitle)
    {
        this.eventHub = appEventHub;
        this.headerTitle = headerTitle;

        CurrentDay = DateTime.Now;

        // The callback casts the event to CurrentDayChangedEvent to read NewDateTime.
        this.eventHub.Subscribe<CurrentDayChangedEvent>(e => HandleCurrentDayChangedEvent(((CurrentDayChangedEvent)e).NewDateTime));
    }

    private void HandleCurrentDayChangedEvent(DateTime newDateTime)
    {
        CurrentDay = newDateTime;
    }
    [RelayCommand]
    public async virtual Task ClosePopup()
    {
        // The popup is not closed here; a request is queued on the hub's channel for its reader to
        // act on.
        await eventHub.Events.Writer.WriteAsync(new MapPopupCloseRequestEvent());
    }
}
