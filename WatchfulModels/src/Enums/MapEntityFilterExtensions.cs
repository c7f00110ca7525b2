/*
 * Describes MapEntityFilter values, exposes them as read-only collections and links each to a
 * model type. GetCollection returns every defined member, while GetSelectedTypeFilterCollection
 * returns only the six entity-type filters, leaving DateRangeNotDefault out; GetAssociatedType
 * pairs those six with their model classes and the date-range filter with DateTime.
 */
using System.Collections.ObjectModel;
using WatchfulModels.Wildlife;

namespace WatchfulModels.Enums;

public static class MapEntityFilterExtensions
{

  public static string GetDescription(this MapEntityFilter mapEntityFilter) => mapEntityFilter switch
  {
    MapEntityFilter.DateRangeNotDefault => "Date Range Changed",
    MapEntityFilter.FishingGearSelected => "Fishing Gear",
    MapEntityFilter.LoggedVesselsSelected => "Logged Vessels",
    MapEntityFilter.WildlifeSelected => "Wildlife",
    MapEntityFilter.WeatherEventSelected => "Weather Events",
    MapEntityFilter.CommunicationsSelected => "Communications",
    MapEntityFilter.HealthSafetyEnvironmentEventSelected => "H.S.E. Events",
    _ => $"Error: Incorrect {nameof(MapEntityFilter)} value"
  };

  public static ReadOnlyCollection<MapEntityFilter> GetCollection()
  {
    // Wrapping the list means callers cannot add or remove entries through the returned
    // collection.
    return new ReadOnlyCollection<MapEntityFilter>(Enum.GetValues(typeof(MapEntityFilter))
      .Cast<MapEntityFilter>()
      .ToList());
  }

  public static ReadOnlyCollection<MapEntityFilter> GetSelectedTypeFilterCollection()
  {
    return new ReadOnlyCollection<MapEntityFilter>(new List<MapEntityFilter>
      {
        MapEntityFilter.FishingGearSelected, MapEntityFilter.LoggedVesselsSelected,
        MapEntityFilter.WildlifeSelected, MapEntityFilter.WeatherEventSelected,
        MapEntityFilter.CommunicationsSelected, MapEntityFilter.HealthSafetyEnvironmentEventSelected
      });
  }

  /// <summary>
  /// Unlike GetCollection this returns labels, e.g. "H.S.E. Events" for
  /// HealthSafetyEnvironmentEventSelected.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(MapEntityFilter))
      .Cast<MapEntityFilter>()
      .Select(w => w.GetDescription())
      .ToList();
  }

  /// <summary>
  /// Any value not listed maps to object, so callers get a type rather than an exception. The
  /// Wildlife class needs its namespace prefix because plain Wildlife here resolves to the
  /// WatchfulModels.Wildlife namespace.
  /// </summary>
  public static Type GetAssociatedType(this MapEntityFilter mapEntityFilter) => mapEntityFilter switch
  {
    MapEntityFilter.FishingGearSelected => typeof(FishingGear),
    MapEntityFilter.LoggedVesselsSelected => typeof(LoggedVessel),
    MapEntityFilter.WildlifeSelected => typeof(Wildlife.Wildlife),
    MapEntityFilter.WeatherEventSelected => typeof(WeatherEvent),
    MapEntityFilter.CommunicationsSelected => typeof(Communication),
    MapEntityFilter.HealthSafetyEnvironmentEventSelected => typeof(HealthSafetyEnvironmentEvent),
    MapEntityFilter.DateRangeNotDefault => typeof(DateTime),
    _ => typeof(object)
  };
}
