/*
 * Mirrors the map entity filter state: it keeps one wrapper per filter value in a fixed collection
 * and exposes the active wrappers in ActiveFilters for display. Changes arrive as
 * MapEntityFilterStateChanged and MapEntityFiltersReset events on the AppEventHub; each handler
 * updates wrapper IsActive flags, then reconciles ActiveFilters with them. Deactivations requested
 * from this view go to MapEntityFiltersService with this type as their source.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.ViewModels;

public partial class MapEntityFiltersViewModel
{
    private readonly AppEventHub appEventHub;
    private readonly MapEntityFiltersService mapEntityFiltersService;

    public ObservableCollection<MapEntityFilterWrapper> ActiveFilters { get; } = new();
    /// <summary>
    /// True while every selected-type filter is on; in that state the individual selected-type
    /// wrappers are shown inactive, so no per-type entries appear.
    /// </summary>
    private bool allTypeFiltersSelected = true;
    private ReadOnlyCollection<MapEntityFilterWrapper> filters;

    public MapEntityFiltersViewModel(AppEventHub appEventHub,
        MapEntityFiltersService mapEntityFiltersService)
    {
        this.appEventHub = appEventHub;
        this.mapEntityFiltersService = mapEntityFiltersService;
        appEventHub.Subscribe<MapEntityFilterStateChanged>(m => HandleMapEntityFilterStateChangedEvent((MapEntityFilterStateChanged)m));
        appEventHub.Subscribe<MapEntityFiltersReset>(m => HandleMapEntityFiltersResetEvent((MapEntityFiltersReset)m));
        this.filters = CreateFilterCollection();
    }

    private ReadOnlyCollection<MapEntityFilterWrapper> CreateFilterCollection()
    {
        // Every wrapper starts inactive; ActiveFilters stays empty until an event sets flags.
        var filters = MapEntityFilterExtensions.GetCollection().Select(f => new MapEntityFilterWrapper(f, f.GetDescription(), false)).ToList();
        return new ReadOnlyCollection<MapEntityFilterWrapper>(filters);
    }

    private void HandleMapEntityFilterStateChangedEvent(MapEntityFilterStateChanged e)
    {
        // Events whose Source is this type are not handled here.
        if(e.Source == typeof(MapEntityFiltersViewModel))
        {
            return;
        }
        if(allTypeFiltersSelected && !e.AllTypeFiltersActive)
        {
            // Leaving the all-types state: every selected type is shown active first, then the
            // event's single change is applied. Example: all selected, type X turned off, so every
            // type except X ends up in ActiveFilters.
            ChangeStateOfAllSelectedTypes(true);
        }
        this.filters.Where(f => f.Filter == e.Filter).First().IsActive = e.IsActive;
        if(e.AllTypeFiltersActive)
        {
            ChangeStateOfAllSelectedTypes(false);
            allTypeFiltersSelected = true;
        }
        allTypeFiltersSelected = e.AllTypeFiltersActive;
        
        SortObservableCollection(this.filters);
    }

    private void HandleMapEntityFiltersResetEvent(MapEntityFiltersReset e)
    {
        foreach (var filter in this.filters)
        {
            // Filters absent from the reset collection keep their current flag.
            if (e.Collection.TryGetValue(filter.Filter, out var isActive))
            {
                filter.IsActive = isActive;
            }
        }
        if(e.AllTypeFiltersActive)
        {
            ChangeStateOfAllSelectedTypes(false);
            allTypeFiltersSelected = e.AllTypeFiltersActive;
        }

        SortObservableCollection(this.filters);
    }

    /// <summary>
    /// Adds newly active wrappers at the end and removes inactive ones, so ActiveFilters keeps
    /// activation order instead of being reordered.
    /// </summary>
    private void SortObservableCollection(ReadOnlyCollection<MapEntityFilterWrapper> collection)
    {
        foreach (var filter in collection)
        {
            if (filter.IsActive && !ActiveFilters.Contains(filter))
            {
                ActiveFilters.Add(filter);
            }
            else if (!filter.IsActive && ActiveFilters.Contains(filter))
            {
                ActiveFilters.Remove(filter);
            }
        }
    }

    private void ChangeStateOfAllSelectedTypes(bool state)
    {
        var allSelectedTypes = MapEntityFilterExtensions.GetSelectedTypeFilterCollection();
        foreach (var filter in this.filters)
        {
            if (allSelectedTypes.Contains(filter.Filter))
            {
                filter.IsActive = state;
            }
        }
    }

    [RelayCommand]
    public void DeactivateFilter(MapEntityFilterWrapper wrapper)
    {
        if(wrapper is null)
        {
            return;
        }
        // The DateRangeNotDefault entry stands for the date ranges, so deactivating it clears date ranges rather
        // than a type filter.
        if (wrapper.Filter == MapEntityFilter.DateRangeNotDefault)
        {
            this.mapEntityFiltersService.DeactivateDateRanges(typeof(MapEntityFiltersViewModel));
            return;
        }

        var selectedTypeList = MapEntityFilterExtensions.GetSelectedTypeFilterCollection();
        // If the wrapper being removed is the last active selected-type filter, the type filters
        // are reset instead of leaving no type active. Example: only type A active, deactivating A
        // gives a count of zero, so ResetTypeFilters runs.
        if (this.ActiveFilters.Where(w => selectedTypeList.Contains(w.Filter) && w.Filter != wrapper.Filter).Count() == 0)
        {
            this.mapEntityFiltersService.ResetTypeFilters();
        }
        else
        {
            this.mapEntityFiltersService.ChangeFilterActiveState(typeof(MapEntityFiltersViewModel), wrapper.Filter, false);
        }
    }
}
