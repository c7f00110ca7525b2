namespace WatchfulModels.Enums;

/// <summary>
/// The filters listed in MapEntityFilterExtensions.
/// </summary>
public enum MapEntityFilter
{
  DateRangeNotDefault,
  FishingGearSelected,
  LoggedVesselsSelected,
  WildlifeSelected,
  WeatherEventSelected,
  CommunicationsSelected,
  HealthSafetyEnvironmentEventSelected
}
