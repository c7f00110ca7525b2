/*
 * Labels each wind force from 0 to 12 with its knot range, from below 1 knot to above 63 knots,
 * and lists those labels.
 */
namespace WatchfulModels.Enums;

public static class WindStrengthExtensions {
  /// <summary>
  /// Values outside Force0 to Force12, such as a cast integer, get error text.
  /// </summary>
  public static string GetDescription(this WindStrength windStrength) => windStrength switch {
    WindStrength.Force0 => "Force 0 - below 1 knot",
    WindStrength.Force1 => "Force 1 - 1 to 3 knots",
    WindStrength.Force2 => "Force 2 - 4 to 6 knots",
    WindStrength.Force3 => "Force 3 - 7 to 10 knots",
    WindStrength.Force4 => "Force 4 - 11 to 16 knots",
    WindStrength.Force5 => "Force 5 - 17 to 21 knots",
    WindStrength.Force6 => "Force 6 - 22 to 27 knots",
    WindStrength.Force7 => "Force 7 - 28 to 33 knots",
    WindStrength.Force8 => "Force 8 - 34 to 40 knots",
    WindStrength.Force9 => "Force 9 - 41 to 47 knots",
    WindStrength.Force10 => "Force 10 - 48 to 55 knots",
    WindStrength.Force11 => "Force 11 - 56 to 63 knots",
    WindStrength.Force12 => "Force 12 - above 63 knots",
    _ => $"Error: Incorrect {nameof(WindStrength)} value"
  };

  /// <summary>
  /// Built anew on each call in underlying-value order, one entry per defined member.
  /// </summary>
  public static List<string> GetDescriptionList() {
    return Enum.GetValues(typeof(WindStrength))
      .Cast<WindStrength>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
