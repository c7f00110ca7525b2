/*
 * Turns ThreatRating members into "Low/Medium/High Threat" labels and lists them in
 * underlying-value order; other values yield error text.
 */
namespace WatchfulModels.Enums;

public static class ThreatRatingExtensions
{
  public static string GetDescription(this ThreatRating swell) => swell switch
  {
    ThreatRating.Low => "Low Threat",
    ThreatRating.Medium => "Medium Threat",
    ThreatRating.High => "High Threat",
    _ => $"Error: Incorrect {nameof(ThreatRating)} value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(ThreatRating))
      .Cast<ThreatRating>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
