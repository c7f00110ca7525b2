/*
 * Supplies readable labels for HealthSafetyEnvironmentType values and a list of them in enum
 * order. Most labels split the member name into words; ShipsLog instead reads "Ships Log Event",
 * and the two incident members add a dash before their lost-time qualifier.
 */
namespace WatchfulModels.Enums;

public static class HealthSafetyEnvironmentTypeExtensions
{
  /// <summary>
  /// Any value without an arm, such as an integer cast to the enum, returns the error text rather
  /// than throwing.
  /// </summary>
  public static string GetDescription(this HealthSafetyEnvironmentType healthSafetyEnvironmentType) => healthSafetyEnvironmentType switch
  {
    HealthSafetyEnvironmentType.ToolBoxTalk => "Tool Box Talk",
    HealthSafetyEnvironmentType.VesselDrill => "Vessel Drill",
    HealthSafetyEnvironmentType.WeeklySafetyWalk => "Weekly Safety Walk",
    HealthSafetyEnvironmentType.SafetyMeeting => "Safety Meeting",
    HealthSafetyEnvironmentType.VesselInduction => "Vessel Induction",
    HealthSafetyEnvironmentType.SafetyObservationCard => "Safety Observation Card",
    HealthSafetyEnvironmentType.JobSafetyAnalysis => "Job Safety Analysis",
    HealthSafetyEnvironmentType.NearMisses => "Near Misses",
    HealthSafetyEnvironmentType.IncidentNoLostTime => "Incident - No Lost Time",
    HealthSafetyEnvironmentType.IncidentLostTime => "Incident - Lost Time",
    HealthSafetyEnvironmentType.ManagementOfChange => "Management of Change",
    HealthSafetyEnvironmentType.DamageToEnvironment => "Damage to Environment",
    HealthSafetyEnvironmentType.ShipsLog => "Ships Log Event",
    _ => $"Error: Incorrect {nameof(HealthSafetyEnvironmentType)} value"
  };

  /// <summary>
  /// Built fresh on every call, so changes a caller makes to the returned list do not carry over to
  /// later calls.
  /// </summary>
  public static List<string> GetDescriptionList()
  {
    return Enum.GetValues(typeof(HealthSafetyEnvironmentType))
      .Cast<HealthSafetyEnvironmentType>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
