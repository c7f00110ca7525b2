/*
 * Maps FishingGearType members to labels; Longlines and Traps carry a "Fish - " prefix in their
 * labels.
 */
namespace WatchfulModels.Enums;

public static class FishingGearTypeExtensions
{
  public static string GetDescription(this FishingGearType fishingGearType) => fishingGearType switch
  {
    FishingGearType.Unidentified => "Unidentified",
    FishingGearType.Crab => "Crab",
    FishingGearType.Lobster => "Lobster",
    FishingGearType.Prawn => "Prawn",
    FishingGearType.Longlines => "Fish - Longlines",
    FishingGearType.Traps => "Fish - Traps",
    FishingGearType.ProjectRelated => "Project Related",
    FishingGearType.Other => "Other",
    _ => $"Error: Incorrect {nameof(FishingGearType)} value"
  };

  /// <summary>
  /// Lists one label per defined member in underlying-value order; a member missing from the switch
  /// would appear as its error text.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(FishingGearType))
      .Cast<FishingGearType>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
