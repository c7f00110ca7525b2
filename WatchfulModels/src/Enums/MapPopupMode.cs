namespace WatchfulModels.Enums;

/// <summary>
/// What a map popup opens for: the view and edit modes the logged entities name, and the edit
/// mode of a Securite radio call.
/// </summary>
public enum MapPopupMode
{
  ViewCommunication,
  EditCommunication,
  EditCommunicationSecuritee,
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
