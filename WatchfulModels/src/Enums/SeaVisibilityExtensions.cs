/*
 * Labels each SeaVisibility member with its visibility range, using metres for the lowest band and
 * nautical miles above it, and lists those labels in underlying-value order.
 */
namespace WatchfulModels.Enums;

public static class SeaVisibilityExtensions
{
  /// <summary>
  /// Values outside the four arms give the error text.
  /// </summary>
  public static string GetDescription(this SeaVisibility visibility) => visibility switch
  {
    SeaVisibility.VeryPoor => "Very Poor - Visibility less than 1000 meters",
    SeaVisibility.Poor => "Poor - Visibility between 1000 meters and 2 nautical miles",
    SeaVisibility.Moderate => "Moderate - Visibility between 2 nautical miles and 5 nautical miles",
    SeaVisibility.High => "High - Visibility more than 5 nautical miles",
    _ => $"Error: Incorrect {nameof(SeaVisibility)} value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(SeaVisibility))
      .Cast<SeaVisibility>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
