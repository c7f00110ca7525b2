namespace WatchfulModels.Enums;

/// <summary>
/// Beaufort forces as listed in WindStrengthExtensions. None is the default before a force is chosen.
/// </summary>
public enum WindStrength
{
  Force0,
  Force1,
  Force2,
  Force3,
  Force4,
  Force5,
  Force6,
  Force7,
  Force8,
  Force9,
  Force10,
  Force11,
  Force12,
  None
}
