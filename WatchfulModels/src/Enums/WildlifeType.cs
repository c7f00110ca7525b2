namespace WatchfulModels.Enums;

/// <summary>
/// Listed in WildlifeTypeExtensions' order.
/// </summary>
public enum WildlifeType
{
  Dolphin,
  Bird,
  Whale,
  Seal,
  Turtle
}
