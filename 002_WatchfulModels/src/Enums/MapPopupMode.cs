namespace WatchfulModels.Enums;

/// <summary>
/// What a map popup opens for: the view and edit modes the logged entities name.
/// </summary>
public enum MapPopupMode
{
  ViewCommunication,
  EditCommunication,
  ViewFishingGear,
  EditFishingGear,
  ViewHealthSafetyEnvironmentEvent,
  EditHealthSafetyEnvironmentEvent,
  ViewLoggedVessel,
  EditLoggedVessel,
  ViewVessel,
  ViewWeatherEvent,
  EditWeatherEvent,
  ViewWildlife,
  EditWildlife
}
