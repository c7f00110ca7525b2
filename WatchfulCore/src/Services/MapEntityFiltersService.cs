using System.Collections.Concurrent;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Enums;

namespace WatchfulCore.Services;

/// <summary>
/// Map entities filters service.
/// </summary>
public class MapEntityFiltersService
{
    /// <summary>
    /// Default date time value.
    /// </summary>
    public DateOnly DefaultDate { get; private set; } = DateOnly.FromDateTime(DateTime.Now);
    /// <summary>
    /// If type filters are activated all types must be turned on on the filters.
    /// By default they're active, that's why it's set to true.
    /// </summary>
    public bool AllTypeFiltersActive { get; set; } = true;

    /// <summary>
    /// MapEntityFilterService constructor.
    /// </summary>
    /// <param name="appEventHub">AppEvent hub service for publishing between
    /// any kind of services.</param>
    public MapEntityFiltersService(AppEventHub appEventHub)
    {
        // Filters and dates are set before subscribing, so a day-change event always finds them
        // initialised.
        this.appEventHub = appEventHub;

        Filters = CreateMapEntityFilterDictionary();

        // A range of DefaultDate to DefaultDate means no date filter, showing real-time data of
        // the current day.
        SelectedFromDate = DefaultDate;
        SelectedToDate = DefaultDate;

        appEventHub.Subscribe<CurrentDayChangedEvent>(e => HandleCurrentDayChangedEvent(((CurrentDayChangedEvent)e).NewDateTime));
    }

    /// <summary>
    /// Selected SelectedFromDate value.
    ///
    /// NOTE: it should start with today's date as it's used
    /// along the application.
    /// </summary>
    public DateOnly SelectedFromDate { get; private set; }

    /// <summary>
    /// Selected SelectedToDate value.
    ///
    /// NOTE: it should start with today's date as it's used
    /// along the application.
    /// </summary>
    public DateOnly SelectedToDate { get; private set; }

    private readonly AppEventHub appEventHub;

    /// <summary>
    /// Sets a new selectedDateTime when Midnight Datetime service triggers.
    /// </summary>
    /// <param name="newDateTime">New date time.</param>
    private void HandleCurrentDayChangedEvent(DateTime newDateTime)
    {
        // DefaultDate is set first, so the reset range uses the new day. Any custom range selected
        // by the user is dropped when the day changes.
        DefaultDate = DateOnly.FromDateTime(newDateTime);
        DeactivateDateRanges(typeof(MapEntityFiltersService));
    }

    /// <summary>
    /// Filters used around the application.
    /// </summary>
    private Dictionary<MapEntityFilter, bool> Filters { get; }

    /// <summary>
    /// Checks if a DateTime object is contained within the datetime
    /// ranges selected in the interface.
    /// </summary>
    /// <param name="dateTime">A DateTime object.</param>
    /// <returns>If it is or not contained bool value.</returns>
    public bool IsInDateRange(DateTime dateTime)
    {
        // Both bounds are strict, so a time exactly at local midnight of the from date, or exactly
        // at 23:59:59 of the to date, is excluded, as is anything inside the final second.
        return dateTime > GetUtcFromDateTime() && dateTime < GetUtcToDateTime();
    }

    /// <summary>
    /// Checks whether a MapEntityFilter is active.
    /// </summary>
    /// <param name="mapEntityFilter"></param>
    /// <returns>If the filter is active.</returns>
    public bool IsFilterActive(MapEntityFilter mapEntityFilter)
    {
        return Filters[mapEntityFilter];
    }

    /// <summary>
    /// Change a type filter i.e. AIS to active or not.
    /// </summary>
    /// <param name="source">Type of object that calling to change.</param>
    /// <param name="filter">Vessel type.</param>
    /// <param name="active">Boolean active parameter.</param>
    public void ChangeFilterActiveState(Type source, MapEntityFilter filter, bool active)
    {
        if (Filters[filter] != active)
            Filters[filter] = active;

        // Counts only the type filters returned by GetSelectedTypeFilterCollection.
        var (allActive, countActive) = AreAllTypeFiltersActive();

        // Update type filters flag.

        AllTypeFiltersActive = allActive;

        /// If all of them are not active reset all
        /// filters to show all.

        if (countActive == 0)
        {
            // Turning off the last active type filter switches all type filters back on. In that
            // case a reset event is published instead of a state-changed event.
            ResetTypeFilters();
        }
        else
        {
            appEventHub.Events.Writer.TryWrite(new MapEntityFilterStateChanged(source, filter, active, AllTypeFiltersActive));
        }
    }

    public void ChangeDateRanges(Type source, DateOnly fromDate, DateOnly toDate)
    {
        SelectedFromDate = fromDate;
        SelectedToDate = toDate;

        // The flag in the event is true whenever either date differs from the current DefaultDate.
        appEventHub.Events.Writer.TryWrite(new MapEntityFilterStateChanged(source, default,
            SelectedFromDate != DefaultDate || SelectedToDate != DefaultDate,
            AllTypeFiltersActive));
    }

    /// <summary>
    /// Deactivates DateRanges so we show real time data.
    /// </summary>
    /// <param name="source">The event source.</param>
    public void DeactivateDateRanges(Type source)
    {
        ChangeDateRanges(source, DefaultDate, DefaultDate);
    }

    /// <summary>
    /// Resets all the types of filters.
    /// It will reset all filters to the default state.
    /// </summary>
    public void ResetFilters()
    {
        Filters[MapEntityFilter.FishingGearSelected] = true;
        Filters[MapEntityFilter.LoggedVesselsSelected] = true;
        Filters[MapEntityFilter.WildlifeSelected] = true;
        Filters[MapEntityFilter.WeatherEventSelected] = true;
        Filters[MapEntityFilter.CommunicationsSelected] = true;
        Filters[MapEntityFilter.HealthSafetyEnvironmentEventSelected] = true;
        AllTypeFiltersActive = true;
        // Only a full reset forces DateRangeNotDefault off; ResetTypeFilters leaves it unchanged.
        Filters[MapEntityFilter.DateRangeNotDefault] = false;

        var currentFiltersCopy = Filters;
        /// Publish an event so the Map Renderer (Widget) can re-render all elements
        /// without the need of publishing one event for each entity type.

        appEventHub.Events.Writer.TryWrite(new MapEntityFiltersReset(currentFiltersCopy, true));
    }

    /// <summary>
    /// Reset only the types of filters i.e. AIS, ARPA. Not the rest of the
    /// filters.
    /// </summary>
    public void ResetTypeFilters()
    {
        Filters[MapEntityFilter.FishingGearSelected] = true;
        Filters[MapEntityFilter.LoggedVesselsSelected] = true;
        Filters[MapEntityFilter.WildlifeSelected] = true;
        Filters[MapEntityFilter.WeatherEventSelected] = true;
        Filters[MapEntityFilter.CommunicationsSelected] = true;
        Filters[MapEntityFilter.HealthSafetyEnvironmentEventSelected] = true;
        AllTypeFiltersActive = true;

        var currentFiltersCopy = Filters;
        /// Publish an event so the Map Renderer (Widget) can re-render all elements
        /// without the need of publishing one event for each entity type.

        appEventHub.Events.Writer.TryWrite(new MapEntityFiltersReset(currentFiltersCopy, true));
    }

    /// <summary>
    /// Get UTC Datetime from Datetime.
    /// </summary>
    /// <returns>A datetime converted to UTC.</returns>
    public DateTime GetUtcFromDateTime()
    {
        // Local midnight is converted to UTC so it can be compared with UTC timestamps. In a zone
        // two hours ahead of UTC, it becomes 22:00 UTC of the previous day.
        return SelectedFromDate
            .ToDateTime(new TimeOnly(0), DateTimeKind.Local)
            .ToUniversalTime();
    }

    /// <summary>
    /// Get UTC Datetime to Datetime.
    /// NOTE: The time is completed (23:59:59) so the whole selected
    /// day is included.
    /// </summary>
    /// <returns>A datetime converted to UTC.</returns>
    public DateTime GetUtcToDateTime()
    {
        // Local 23:59:59 of the to date, converted to UTC in the same way as the from bound.
        return SelectedToDate.ToDateTime(new TimeOnly(0), DateTimeKind.Local)
            .AddHours(23)
            .AddMinutes(59)
            .AddSeconds(59)
            .ToUniversalTime();
    }

    /// <summary>
    /// Are all type filters active.
    /// </summary>
    /// <returns>A tuple with a bool and a ushort.</returns>
    private (bool, ushort) AreAllTypeFiltersActive()
    {
        ushort countActive = 0;

        var filteredCollection = MapEntityFilterExtensions.GetSelectedTypeFilterCollection();
        foreach (var item in filteredCollection)
        {
            if (Filters[item])
            {
                countActive++;
            }
        }

        // True only when every type filter is on; countActive is 0 when all of them are off.
        return (filteredCollection.Count == countActive, countActive);
    }

    /// <summary>
    /// Creates a Dictionary of map entity filters.
    /// </summary>
    /// <returns>A Dictionary of MapEntityFilters with a bool value
    /// initializated to true, except DateRangeNotDefault.</returns>
    private Dictionary<MapEntityFilter, bool> CreateMapEntityFilterDictionary()
    {
        var dictionary = new Dictionary<MapEntityFilter, bool>();

        foreach (var option in MapEntityFilterExtensions.GetCollection())
        {
            // DateRangeNotDefault starts off, and every other filter starts on.
            if (option != MapEntityFilter.DateRangeNotDefault)
                dictionary.Add(option, true);
            else dictionary.Add(option, false);
        }
        return dictionary;
    }
}
