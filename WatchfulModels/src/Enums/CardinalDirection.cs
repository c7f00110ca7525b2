namespace WatchfulModels.Enums;

/// <summary>
/// Listed in CardinalDirectionExtensions' order. None marks a direction not given.
/// </summary>
public enum CardinalDirection
{
  N,
  NE,
  E,
  SE,
  S,
  SW,
  W,
  NW,
  Unknown,
  None
}
