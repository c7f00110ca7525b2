/*
 * Maps WildlifeType members to single-word animal names and lists them in underlying-value order;
 * any other value gets an error text naming the enum.
 */
namespace WatchfulModels.Enums;

public static class WildlifeTypeExtensions
{
  public static string GetDescription(this WildlifeType wildlifeType) => wildlifeType switch
  {
    WildlifeType.Dolphin => "Dolphin",
    WildlifeType.Bird => "Bird",
    WildlifeType.Whale => "Whale",
    WildlifeType.Seal => "Seal",
    WildlifeType.Turtle => "Turtle",
    _ => $"Error: Incorrect {nameof(WildlifeType)} value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(WildlifeType))
      .Cast<WildlifeType>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
