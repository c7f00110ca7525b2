namespace WatchfulModels.Enums;

/// <summary>
/// Listed in TargetMethodExtensions' order.
/// </summary>
public enum TargetMethod
{
  Arpa,
  Ais,
  Visual
}
