/*
 * Labels TargetMethod members as ARPA, AIS or visual targeting and lists the labels; other values
 * give an error text naming TargetMethod.
 */
namespace WatchfulModels.Enums;

public static class TargetMethodExtensions
{
  public static string GetDescription(this TargetMethod swell) => swell switch
  {
    TargetMethod.Arpa => "ARPA Targeting",
    TargetMethod.Ais => "AIS Targeting",
    TargetMethod.Visual => "Visual Targeting",
    _ => $"Error: Incorrect {nameof(TargetMethod)} value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(TargetMethod))
      .Cast<TargetMethod>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
