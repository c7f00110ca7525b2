/*
 * Supplies the default string value for each known application setting, keyed by setting name.
 */
namespace WatchfulModels.Settings;

public static class DefaultSettings
{

    /// <summary>
    /// Every value is a string, so readers must parse booleans and numbers, and GearTypes is one
    /// comma-separated list. The field is public, static and settable, so it is shared
    /// process-wide.
    /// </summary>
    public static Dictionary<string, string> ListOfSettings = new Dictionary<string, string>()
    {
        { "GuardAreaLineDistance", "3" },
        { "AlertSounds", "true" },
        { "DarkMode", "false" },
        { "ProjectAreasDownloadSuccessful", "false" },
        { "GearTypes", "Unidentified,Crab,Lobster,Prawn,Fish - Longlines,Fish - Traps,Other" },
        { "DefaultMeasurementUnit", "Meters" },
        { "VesselSyncService", "true" },
        { "LoggedVesselSyncService", "true" },
        { "FishingGearSyncService", "true" },
        { "WildlifeSyncService", "true" },
        { "WeatherEventSyncService", "true" },
        { "CommunicationSyncService", "true" },
        { "TripSyncService", "true" },
        { "VesselStatusSyncService", "true" },
        { "HealthSafetyEnvironmentEventSyncService", "true" }
    };
}
