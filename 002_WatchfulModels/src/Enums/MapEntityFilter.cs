namespace WatchfulModels.Enums;

/// <summary>
/// The logged-entity filters listed in MapEntityFilterExtensions, then the vessel filters of MapEntityFiltersService.
/// </summary>
public enum MapEntityFilter
{
  DateRangeNotDefault,
  FishingGearSelected,
  LoggedVesselsSelected,
  WildlifeSelected,
  WeatherEventSelected,
  CommunicationsSelected,
  HealthSafetyEnvironmentEventSelected,
  AIS,
  ARPA,
  LOST,
  ACTIVE,
  INACTIVE,
  HISTORY,
  OFF_MAP
}
