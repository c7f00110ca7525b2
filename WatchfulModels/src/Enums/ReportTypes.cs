namespace WatchfulModels.Enums;

/// <summary>
/// Listed in ReportTypeExtensions' order.
/// </summary>
public enum ReportTypes
{
  DailyProgressReport,
  FishingGearReport
}
