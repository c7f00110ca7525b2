namespace WatchfulModels.Enums;

/// <summary>
/// Listed in ThreatRatingExtensions' order. Pending is the default before a rating is chosen.
/// </summary>
public enum ThreatRating
{
  Low,
  Medium,
  High,
  Pending
}
