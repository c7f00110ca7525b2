namespace WatchfulModels.Enums;

/// <summary>
/// Listed in TypeOfVesselExtensions' order. Vessel is the default before a type is chosen.
/// </summary>
public enum TypeOfVessel
{
  Cargo,
  Fishing,
  Commercial,
  Pleasure,
  Vessel
}
