/*
 * Pairs a map entity filter with a display description and an on/off flag. The filter is fixed
 * after initialization, while the description and flag can change.
 */
using WatchfulModels.Enums;

namespace WatchfulModels;

public class MapEntityFilterWrapper
{
	public MapEntityFilterWrapper(MapEntityFilter filter, string description, bool active)
	{
		Filter = filter;
		Description = description;
		IsActive = active;
	}

	public MapEntityFilter Filter { get; init; }
	public string? Description { get; set; }
	public bool IsActive { get; set; }
}
