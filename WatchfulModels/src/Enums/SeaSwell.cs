namespace WatchfulModels.Enums;

/// <summary>
/// Listed in SeaSwellExtensions' order. None is the default before a swell is chosen.
/// </summary>
public enum SeaSwell
{
  Low,
  Moderate,
  High,
  None
}
