/*
 * Loads map entities for the logged-in user's client, project and own vessel within a date range,
 * removes types whose filter is inactive, sorts them by date and exposes them in an observable
 * list. The constructor reads the starting dates from the shared filters service and subscribes to
 * app events and theme changes, each of which reloads the list through ProcessRequest.
 * ProcessRequest writes the range back to the filters service and queues GetMapEntitiesWithRange
 * on the main thread, which rebuilds MapEntitiesList. Two flags, filtersResetting and
 * updatingInCode, stop property setters from reloading while values are applied in code.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;
using static WatchfulModels.Comparisons.IMapEntityComparisons;

namespace WatchfulAppMaui.ViewModels;

public partial class MapEntityListViewModel : ObservableObject
{
    private readonly AppEventHub appEventHub;
    private readonly UserState userState;
    private readonly IClientProjectService clientProjectService;
    private readonly OwnVesselService ownVesselService;
    private readonly MapEntityFiltersService mapEntityFiltersService;
    private readonly LocalMapEntitiesRepository localMapEntitiesRepository;

    private readonly ILogger<MapEntityListViewModel> logger;

    public ObservableCollection<IMapEntity> MapEntitiesList { get; } = new();

    /// <summary>
    /// While true, date changes do not reload and ChangeTypeFilterState does not publish filter
    /// state; it is set while outside filter or date state is being applied.
    /// </summary>
    private bool filtersResetting = false;
    /// <summary>
    /// Starts true so the FromDate and ToDate assignments in the constructor do not call
    /// ProcessRequest before SelectedTypeFilters has been built.
    /// </summary>
    private bool updatingInCode = true;

    public MapEntityListViewModel(AppEventHub appEventHub,
        UserState userState,
        IClientProjectService clientProjectService,
        OwnVesselService ownVesselService,
        MapEntityFiltersService mapEntityFiltersService,
        LocalMapEntitiesRepository localMapEntitiesRepository,
        ILogger<MapEntityListViewModel> logger)
    {
        this.appEventHub = appEventHub;
        this.userState = userState;
        this.clientProjectService = clientProjectService;
        this.ownVesselService = ownVesselService;
        this.mapEntityFiltersService = mapEntityFiltersService;
        this.localMapEntitiesRepository = localMapEntitiesRepository;
        this.logger = logger;

        updatingInCode = true;
        FromDate = mapEntityFiltersService.SelectedFromDate;
        ToDate = mapEntityFiltersService.SelectedToDate;

        appEventHub.Subscribe<LoggedInStatusChangedEvent>(e =>
        {
            ForceListRefresh();
        });

        appEventHub.Subscribe<SynchronizationTriggeredEvent>(e =>
        {
            ForceListRefresh();
        });

        appEventHub.Subscribe<ClientProjectStateChanged>(e =>
        {
            ForceListRefresh();
        });

        appEventHub.Subscribe<MapEntityFilterStateChanged>(e =>
        {
            var castedEvent = (MapEntityFilterStateChanged)e;
            HandleMapEntityFilterStateChangedEvent(castedEvent);
        });

        appEventHub.Subscribe<MapEntityFiltersReset>(e =>
        {
            var castedEvent = (MapEntityFiltersReset)e;
            HandleMapEntityFiltersResetEvent(castedEvent);
        });

        Application.Current!.RequestedThemeChanged += (s, e) =>
        {
            ForceListRefresh();
        };

        SelectedTypeFilters = CreateSelectedTypeFiltersCollection();
        // Cleared only once SelectedTypeFilters exists; the next line then performs the single
        // initial load.
        updatingInCode = false;

        ProcessRequest(FromDate, ToDate);
    }

    [ObservableProperty]
    public bool isBusy;

    [ObservableProperty]
    private bool isTypeFilterVisible;

    [ObservableProperty]
    private bool datetimeOrderedDesc = true;

    [ObservableProperty]
    private bool descriptionOrderedDesc = true;

    [ObservableProperty]
    private DateOnly fromDate;

    [ObservableProperty]
    private DateOnly toDate;

    partial void OnFromDateChanged(DateOnly value)
    {
        if (!filtersResetting && !updatingInCode)
        {
            ProcessRequest(value, ToDate);
        }
    }

    partial void OnToDateChanged(DateOnly value)
    {
        if (!filtersResetting && !updatingInCode)
        {
            ProcessRequest(FromDate, value);
        }
    }

    /// <summary>
    /// Read at call time, so the toggle commands flip the flag first and then get the comparison
    /// for the new direction.
    /// </summary>
    private Comparison<IMapEntity> DatetimeOrder => DatetimeOrderedDesc
        ? CompareByDatetimeDesc
        : CompareByDatetimeAsc;

    private Comparison<IMapEntity> DescriptionOrder => DescriptionOrderedDesc
        ? CompareByDescriptionDesc
        : CompareByDescriptionAsc;

    public ObservableCollection<Observables.ObservableMapEntityFilterWrapper> SelectedTypeFilters { get; }

    private void ForceListRefresh()
    {
        if (!updatingInCode)
        {
            ProcessRequest(FromDate, ToDate);
        }
    }

    private void HandleMapEntityFiltersResetEvent(MapEntityFiltersReset e)
    {
        // The work runs on a pool task, but Wait blocks the calling thread until it ends,
        // including the 50 ms delay.
        Task.Run(async () =>
        {
            filtersResetting = true;

            foreach (var filter in SelectedTypeFilters)
            {
                // Filters missing from the event's collection keep their current state.
                if (e.Collection.TryGetValue(filter.Filter, out var isActive))
                {
                    filter.IsActive = isActive;
                }
            }

            // The flag stays set for 50 ms after the assignments, so a ChangeTypeFilterState call
            // made in that window reloads but does not send the change back to the service.
            await Task.Delay(50);
            filtersResetting = false;
        }).Wait();
    }

    private void HandleMapEntityFilterStateChangedEvent(MapEntityFilterStateChanged e)
    {
        // Events this class raised itself are ignored so its own changes are not applied a second
        // time.
        if (e.Source == typeof(MapEntityListViewModel))
        {
            return;
        }

        if (e.Filter == MapEntityFilter.DateRangeNotDefault)
        {
            // Set around both assignments so OnToDateChanged and OnFromDateChanged skip their
            // reloads; one ProcessRequest then covers both dates.
            filtersResetting = true;
            ToDate = mapEntityFiltersService.SelectedToDate;
            FromDate = mapEntityFiltersService.SelectedFromDate;
            filtersResetting = false;

            ProcessRequest(FromDate, ToDate);
        }
        else
        {
            // Only IsActive is updated here; no reload follows in this method.
            foreach (var filter in SelectedTypeFilters)
            {
                if (filter.Filter == e.Filter)
                {
                    filter.IsActive = e.IsActive;
                }
            }
        }
    }

    private void ProcessRequest(DateOnly fromDate, DateOnly toDate)
    {
        // When logged out the list is cleared, but when logged in with no client, project or own
        // vessel nothing happens and the old contents stay.
        if (!userState.IsLoggedIn)
        {
            MapEntitiesList.Clear();
            return;
        }

        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var ownVesselMmsi = ownVesselService.OwnVessel?.MMSI;

        if (clientId.HasValue && projectId.HasValue && ownVesselMmsi.HasValue)
        {
            // Tagged with this class as source, so the MapEntityFilterStateChanged it may raise is
            // dropped by HandleMapEntityFilterStateChangedEvent.
            mapEntityFiltersService.ChangeDateRanges(typeof(MapEntityListViewModel), fromDate, toDate);

            // The load is queued on the main thread, where changes to the bound
            // ObservableCollection are made.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                GetMapEntitiesWithRange(
                    clientId!.Value,
                    projectId!.Value,
                    ownVesselMmsi!.Value);
            });
        }
    }

    private void GetMapEntitiesWithRange(int clientId, int projectId, uint ownVesselMmsi)
    {
        // A call made while IsBusy is true returns without loading or queuing anything.
        if (IsBusy)
        {
            return;
        }

        try
        {
            IsBusy = true;

            if (MapEntitiesList.Any())
            {
                MapEntitiesList.Clear();
            }

            // The range comes from the filters service, not from the dates given to
            // ProcessRequest; ProcessRequest stored them there through ChangeDateRanges first.
            var fromDatetime = mapEntityFiltersService.GetUtcFromDateTime();
            var toDatetime = mapEntityFiltersService.GetUtcToDateTime();

            var entities = localMapEntitiesRepository.GetMapEntityList(
                fromDatetime, toDatetime,
                clientId, projectId, ownVesselMmsi, DateTimeKind.Local);

            foreach (var selectedType in SelectedTypeFilters)
            {
                if (!selectedType.IsActive)
                {
                    // Matches only the exact runtime type, so a subclass of the associated type is
                    // not removed.
                    entities.RemoveAll(m => m.GetType() == selectedType.Filter.GetAssociatedType());
                }
            }

            // New loads are always ordered by date in the current date direction, even if the user
            // last sorted by description.
            entities.Sort(DatetimeOrder);

            foreach (var entity in entities)
            {
                MapEntitiesList.Add(entity);
            }

            logger.LogInformation($"Fetching {MapEntitiesList.Count} map entities registrations.");
        }
        catch (Exception e)
        {
            // On failure the list may be left cleared or partly filled, and IsBusy is still reset
            // below.
            logger.LogError(e.Message, e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    void ToggleTypeFilter()
    {
        IsTypeFilterVisible = !IsTypeFilterVisible;
    }

    [RelayCommand]
    void ToggleDatetimeOrder()
    {
        DatetimeOrderedDesc = !DatetimeOrderedDesc;
        SortingListByComparison(MapEntitiesList, DatetimeOrder);
    }

    [RelayCommand]
    void ToggleDescriptionOrder()
    {
        DescriptionOrderedDesc = !DescriptionOrderedDesc;
        SortingListByComparison(MapEntitiesList, DescriptionOrder);
    }

    public static void SortingListByComparison(
        ObservableCollection<IMapEntity> collection,
        Comparison<IMapEntity> comparison)
    {
        // Sorts a copy, then moves each item to its target index so the collection raises Move
        // notifications. Example: [C,A,B] sorts to [A,B,C]; i=0 moves A from 1 to 0 giving
        // [A,C,B]; i=1 moves B from 2 to 1 giving [A,B,C]; i=2 leaves C.
        var sorted = new List<IMapEntity>(collection);
        sorted.Sort(comparison);

        for (int i = 0; i < sorted.Count; i++)
        {
            collection.Move(collection.IndexOf(sorted[i]), i);
        }
    }


    [RelayCommand]
    void Refresh()
    {
        if (userState.IsLoggedIn)
        {
            ProcessRequest(FromDate, ToDate);
        }
        else
        {
            // The alert is shown only on the main thread; a call from another thread does nothing.
            if (MainThread.IsMainThread)
            {
                Application.Current!.MainPage!.DisplayAlert("Error", "Unable to fetch list. Please login first", "Ok");
            }
        }
    }

    [RelayCommand]
    void ChangeTypeFilterState(Observables.ObservableMapEntityFilterWrapper? filter)
    {
        // A null filter or a call during a reset skips publishing, but the list is still reloaded.
        if (filter is not null && !filtersResetting)
        {
            mapEntityFiltersService.ChangeFilterActiveState(typeof(MapEntityListViewModel), filter.Filter, filter.IsActive);
        }

        ProcessRequest(FromDate, ToDate);
    }

    private ObservableCollection<Observables.ObservableMapEntityFilterWrapper> CreateSelectedTypeFiltersCollection()
    {
        // Each filter from the extension's collection starts active, with its description as the
        // label.
        return new(MapEntityFilterExtensions.GetSelectedTypeFilterCollection()
            .Select(f => new Observables.ObservableMapEntityFilterWrapper(new MapEntityFilterWrapper(f, f.GetDescription(), true)))
            .ToList());
    }
}
