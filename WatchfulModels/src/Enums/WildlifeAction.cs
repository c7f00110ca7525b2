namespace WatchfulModels.Enums;

/// <summary>
/// Listed in WildlifeActionExtensions' order. WithinProximity is the default before an action is chosen.
/// </summary>
public enum WildlifeAction
{
  NoAction,
  AvoidanceMaintainCourseSpeed,
  AvoidanceStopPropulsion,
  AvoidanceImmediateStop,
  AvoidanceChangeCourse,
  AvoidanceWildlifeUnderDuress,
  WithinProximity
}
