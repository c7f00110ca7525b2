/*
 * Gives English labels for CardinalDirection members and builds a label list that can leave chosen
 * members out.
 */
namespace WatchfulModels.Enums;

public static class CardinalDirectionExtensions
{
  public static string GetDescription(this CardinalDirection cardinalDirection) => cardinalDirection switch
  {
    CardinalDirection.N => "North",
    CardinalDirection.NE => "North East",
    CardinalDirection.E => "East",
    CardinalDirection.SE => "South East",
    CardinalDirection.S => "South",
    CardinalDirection.SW => "South West",
    CardinalDirection.W => "West",
    CardinalDirection.NW => "North West",
    CardinalDirection.Unknown => "Unknown Direction",
    _ => $"Error: Incorrect {nameof(CardinalDirection)} value"
  };

  /// <summary>
  /// With except null every defined member is listed, Unknown included; passing Unknown drops
  /// "Unknown Direction", and duplicates in except change nothing.
  /// </summary>
  public static List<string> GetDescriptionList(IEnumerable<CardinalDirection>? except = null)
  {
    var values = Enum.GetValues(typeof(CardinalDirection)).Cast<CardinalDirection>().AsQueryable();

    if (except != null)
    {
      // Copied to a list once, so the filter does not enumerate the caller's sequence again for
      // each member.
      var exceptList = except.ToList();
      values = values.Where(w => (!exceptList.Contains(w)));
    }


    return values.Select(GetDescription).ToList();
  }
}
