namespace WatchfulModels.Enums;

/// <summary>
/// Listed in SeaStateExtensions' order. None is the default before a sea state is chosen.
/// </summary>
public enum SeaState
{
  CalmGlassy,
  CalmRippled,
  Smooth,
  Slight,
  Moderate,
  Rough,
  VeryRough,
  High,
  VeryHigh,
  Phenomenal,
  None
}
