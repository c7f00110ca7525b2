/*
 * Event record: one map filter toggled, its source type and all-filters flag.
 */
using WatchfulModels.Enums;

namespace WatchfulCore.EventHubs.AppEvents;

public record MapEntityFilterStateChanged(Type Source, MapEntityFilter Filter, bool IsActive, bool AllTypeFiltersActive) : BaseAppEvent;
