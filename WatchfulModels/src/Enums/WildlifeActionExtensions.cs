/*
 * Gives each WildlifeAction member a sentence stating whether avoidance was needed and how; every
 * label ends with "voluntary approach". The list helper returns these sentences in
 * underlying-value order.
 */
namespace WatchfulModels.Enums;

public static class WildlifeActionExtensions
{
  /// <summary>
  /// Values without an arm, e.g. an integer cast to WildlifeAction, return error text instead of
  /// throwing.
  /// </summary>
  public static string GetDescription(this WildlifeAction wildlifeAction) => wildlifeAction switch
  {
    WildlifeAction.NoAction => "No avoidance action necessary - voluntary approach",
    WildlifeAction.AvoidanceMaintainCourseSpeed => "Avoidance necessary by maintainning course and speed - voluntary approach",
    WildlifeAction.AvoidanceStopPropulsion => "Avoidance necessary by stopping propulsion - voluntary approach",
    WildlifeAction.AvoidanceImmediateStop => "Avoidance necessary by immediate stop - voluntary approach",
    WildlifeAction.AvoidanceChangeCourse => "Avoidance necessary by change of course - voluntary approach",
    WildlifeAction.AvoidanceWildlifeUnderDuress => "Avoidance necessary due to wildlife under duress/forced to area - voluntary approach",
    _ => $"Error: Incorrect {nameof(WildlifeAction)} value"
  };

  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(WildlifeAction))
      .Cast<WildlifeAction>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
