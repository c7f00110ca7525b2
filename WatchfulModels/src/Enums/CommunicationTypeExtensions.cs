/*
 * Turns CommunicationType members into display labels and lists them; any value outside the switch
 * arms yields an error-text label instead of throwing.
 */
namespace WatchfulModels.Enums;

public static class CommunicationTypeExtensions
{
  public static string GetDescription(this CommunicationType communicationType) => communicationType switch
  {
    CommunicationType.Radio => "Radio",
    CommunicationType.Phone => "Phone",
    CommunicationType.Messaging => "Messaging",
    CommunicationType.Verbal => "Verbal",
    _ => $"Error: Incorrect {nameof(CommunicationType)} value"
  };

  /// <summary>
  /// One label per defined member, in underlying-value order.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(CommunicationType))
      .Cast<CommunicationType>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
