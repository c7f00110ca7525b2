/*
 * Event record carrying every map filter's active flag after a reset.
 */
using WatchfulModels.Enums;

namespace WatchfulCore.EventHubs.AppEvents;

public record MapEntityFiltersReset(Dictionary<MapEntityFilter, bool> Collection, bool AllTypeFiltersActive) : BaseAppEvent;
