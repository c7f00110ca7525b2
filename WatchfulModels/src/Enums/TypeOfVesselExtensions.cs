/*
 * Labels TypeOfVessel members and lists them; unlike the other enum helpers, unmatched values fall
 * back to "Unknown" rather than error text.
 */
namespace WatchfulModels.Enums;

public static class TypeOfVesselExtensions
{
  public static string GetDescription(this TypeOfVessel swell) => swell switch
  {
    TypeOfVessel.Cargo => "Cargo Vessel - Hazardous Category A",
    TypeOfVessel.Fishing => "Fishing Vessel",
    TypeOfVessel.Commercial => "Commercial Vessel",
    TypeOfVessel.Pleasure => "Pleasure Vessel",
    _ => "Unknown"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(TypeOfVessel))
      .Cast<TypeOfVessel>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
