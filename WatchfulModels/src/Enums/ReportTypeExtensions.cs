/*
 * Gives labels for ReportTypes members and a list of them; unlisted values get a fixed error text
 * that does not name the enum type.
 */
namespace WatchfulModels.Enums;

public static class ReportTypeExtensions {
  public static string GetDescription(this ReportTypes reportTypes) => reportTypes switch {
    ReportTypes.DailyProgressReport => "Daily Progress Report",
    ReportTypes.FishingGearReport => "Fishing Gear Report",
    _ => "Error: Incorrect Reports value"
  };

  public static List<string> GetReportTypeList() {
    return Enum.GetValues(typeof(ReportTypes))
      .Cast<ReportTypes>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
