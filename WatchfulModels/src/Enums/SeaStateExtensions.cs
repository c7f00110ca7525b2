/*
 * Gives SeaState members readable labels and lists them; the two calm members are told apart by
 * "(glassy)" and "(rippled)".
 */
namespace WatchfulModels.Enums;

public static class SeaStateExtensions
{
  public static string GetDescription(this SeaState seaState) => seaState switch
  {
    SeaState.CalmGlassy => "Calm (glassy)",
    SeaState.CalmRippled => "Calm (rippled)",
    SeaState.Smooth => "Smooth",
    SeaState.Slight => "Slight",
    SeaState.Moderate => "Moderate",
    SeaState.Rough => "Rough",
    SeaState.VeryRough => "Very Rough",
    SeaState.High => "High",
    SeaState.VeryHigh => "Very High",
    SeaState.Phenomenal => "Phenomenal",
    _ => $"Error: Incorrect {nameof(SeaState)} value"
  };

  /// <summary>
  /// One label per defined member, in underlying-value order, built anew on each call.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(SeaState))
      .Cast<SeaState>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
