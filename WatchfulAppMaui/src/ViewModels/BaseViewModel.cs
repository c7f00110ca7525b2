/*
 * Shared base for the page view models. It holds busy, title, version, login and current-day state
 * as observable properties, and keeps StreamReaderCollection in line with the readers that
 * DataStreamReaderManager reports. The constructor subscribes to hub events for day changes, login
 * changes and reader changes. It then seeds the login state and the reader list from current
 * values and starts a background poll. The event handlers update the collection as events arrive,
 * while the poll reconciles it every ten seconds.
 */
using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Swordfish.NET.Collections;
using WatchfulCore.DataInput.Stream;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulAppMaui.ViewModels;

public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty]
    public bool isBusy;

    /// <summary>
    /// Computed on each read from IsBusy, not stored.
    /// </summary>
    public bool IsNotBusy => !IsBusy;

    [ObservableProperty]
    public string title;

    /// <summary>
    /// Set once, when the instance is created.
    /// </summary>
    [ObservableProperty]
    private string appVersion = AppVersionInfo.AppVersion;

    [ObservableProperty]
    protected bool isLoggedIn;

    [ObservableProperty]
    private DateTime currentDay;

    protected readonly UserState userState;

    protected readonly DataStreamReaderManager dataStreamReaderManager;

    protected readonly AppEventHub appEventHub;

    /// <summary>
    /// Delay for CheckStreamReaderCollectionTask, so the first reconciliation happens ten seconds
    /// after construction.
    /// </summary>
    private const int secondsBetweenConnectionChecks = 10;

    public BaseViewModel(UserState userState, DataStreamReaderManager dataStreamReaderManager, AppEventHub appEventHub, string title)
    {
        // Created first because the subscriptions and InitialLoadOfDataStreams below both write to
        // it.
        StreamReaderCollection = new ConcurrentObservableCollection<DataStreamReader>();
        this.userState = userState;
        this.dataStreamReaderManager = dataStreamReaderManager;
        this.appEventHub = appEventHub;
        this.title = title;
        CurrentDay = DateTime.Now;

        // The hub callbacks receive a base event type, so each handler casts to the type it
        // subscribed for.
        this.appEventHub.Subscribe<CurrentDayChangedEvent>((e) =>
        {
            HandleCurrentDayChangedEvent(((CurrentDayChangedEvent)e).NewDateTime);
        });

        this.appEventHub.Subscribe<LoggedInStatusChangedEvent>((e) =>
        {
            ChangeLoginStatus(((LoggedInStatusChangedEvent)e).UserState);
        });

        this.appEventHub.Subscribe<DataStreamReaderChangedEvent>((e) =>
        {
            HandleDataStreamChangedEvent((DataStreamReaderChangedEvent)e);
        });

        // Seeds login status and readers from current values so the view model is correct before
        // any event arrives.
        ChangeLoginStatus(userState);
        InitialLoadOfDataStreams();
        // The loop has no exit condition, so it runs for as long as the process does.
        Task.Run(CheckStreamReaderCollectionTask).ConfigureAwait(false); // Do not await this task, Stimulate Side effect.
    }

    public ConcurrentObservableCollection<DataStreamReader> StreamReaderCollection { get; init; }

    [RelayCommand]
    public void ToggleIsBusyState(bool isBusy) => IsBusy = isBusy;

    private void HandleCurrentDayChangedEvent(DateTime newDateTime) => CurrentDay = newDateTime;

    private void ChangeLoginStatus(UserState userState) => IsLoggedIn = userState.IsLoggedIn;

    private void HandleDataStreamChangedEvent(DataStreamReaderChangedEvent e)
    {
        // The Contains check means a repeated added event does not create a second entry.
        if (e as DataStreamReaderAddedEvent is DataStreamReaderAddedEvent d)
            if (!StreamReaderCollection.Contains(d.Reader))
                StreamReaderCollection.Add(d.Reader);
        if (e as DataStreamReaderRemovedEvent is DataStreamReaderRemovedEvent r)
            StreamReaderCollection.Remove(r.Reader);
        if (e as DataReaderConnectionStatusChanged is DataReaderConnectionStatusChanged c)
            UpdateDatastreamCollection(c.Reader);
    }

    private void InitialLoadOfDataStreams()
    {
        List<DataStreamReader> list = dataStreamReaderManager.FetchReaders();
        foreach (var reader in list)
        {
            // Skips readers an added event may already have inserted, so the load stays free of
            // duplicates.
            if (StreamReaderCollection.Contains(reader)) continue;
            StreamReaderCollection.Add(reader);
        }
    }

    /// <summary>
    /// Removing then re-adding the same reader raises collection change notifications for a status
    /// change that leaves membership unchanged. The reader ends up at the end of the collection.
    /// </summary>
    private void UpdateDatastreamCollection(DataStreamReader dataStreamReader)
    {
        StreamReaderCollection.Remove(dataStreamReader);
        StreamReaderCollection.Add(dataStreamReader);
    }

    /// <summary>
    /// When datastreams are Connected, disconnected etc they are always updated here.
    /// </summary>
    private async Task CheckStreamReaderCollectionTask()
    {
        while (true)
        {
            await Task.Delay(TimeSpan.FromSeconds(secondsBetweenConnectionChecks));
            List<DataStreamReader> currentlyAvailableList = dataStreamReaderManager.FetchReaders();

            // Two passes, using DataStreamReader equality: first drop readers no longer reported,
            // then add new ones. Example: the collection holds {A,B} and the fetch returns {B,C},
            // so A is removed, C is added, and the result is {B,C}.
            foreach (var reader in StreamReaderCollection)
                if (!currentlyAvailableList.Contains(reader))
                    StreamReaderCollection.Remove(reader);

            foreach (var reader in currentlyAvailableList)
                if (!StreamReaderCollection.Contains(reader))
                    StreamReaderCollection.Add(reader);
        }
    }
}
