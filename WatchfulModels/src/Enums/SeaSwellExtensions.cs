/*
 * Maps SeaSwell members to one-word labels and lists them; unmatched values return a fixed
 * "Incorrect Swell value" text.
 */
namespace WatchfulModels.Enums;

public static class SeaSwellExtensions
{
  public static string GetDescription(this SeaSwell swell) => swell switch
  {
    SeaSwell.Low => "Low",
    SeaSwell.Moderate => "Moderate",
    SeaSwell.High => "High",
    _ => "Error: Incorrect Swell value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(SeaSwell))
      .Cast<SeaSwell>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
