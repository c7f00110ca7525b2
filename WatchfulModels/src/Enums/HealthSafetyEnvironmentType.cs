namespace WatchfulModels.Enums;

/// <summary>
/// Listed in HealthSafetyEnvironmentTypeExtensions' order. None is the default before a type is chosen.
/// </summary>
public enum HealthSafetyEnvironmentType
{
  ToolBoxTalk,
  VesselDrill,
  WeeklySafetyWalk,
  SafetyMeeting,
  VesselInduction,
  SafetyObservationCard,
  JobSafetyAnalysis,
  NearMisses,
  IncidentNoLostTime,
  IncidentLostTime,
  ManagementOfChange,
  DamageToEnvironment,
  ShipsLog,
  None
}
