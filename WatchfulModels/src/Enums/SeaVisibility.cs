namespace WatchfulModels.Enums;

/// <summary>
/// Listed in SeaVisibilityExtensions' order. None is the default before a visibility is chosen.
/// </summary>
public enum SeaVisibility
{
  VeryPoor,
  Poor,
  Moderate,
  High,
  None
}
