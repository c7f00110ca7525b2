namespace WatchfulModels.Enums;

/// <summary>
/// Listed in CallTypeExtensions' order. Good is the default before a call type is chosen.
/// </summary>
public enum CallType
{
  TargetVessel,
  DistressUrgencySafety,
  Routine,
  Securitee,
  Good
}
