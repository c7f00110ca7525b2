/*
 * Maps each CallType member to a display label and lists those labels.
 */
namespace WatchfulModels.Enums;

public static class CallTypeExtensions
{
  public static string GetDescription(this CallType callType) => callType switch
  {
    CallType.TargetVessel => "Target Vessel",
    CallType.DistressUrgencySafety => "Distress, Urgency, Safety",
    CallType.Routine => "Routine",
    CallType.Securitee => "Securitee",
    _ => $"Error: Incorrect {nameof(CallType)} value"
  };

  /// <summary>
  /// Labels follow Enum.GetValues order, which sorts members by underlying value, one per defined
  /// member.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(CallType))
      .Cast<CallType>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
