namespace WatchfulModels.Enums;

/// <summary>
/// Listed in FishingGearTypeExtensions' order. Buoy is the default before a gear type is chosen.
/// </summary>
public enum FishingGearType
{
  Unidentified,
  Crab,
  Lobster,
  Prawn,
  Longlines,
  Traps,
  ProjectRelated,
  Other,
  Buoy
}
