/*
 * Exposes the application version as a fixed string through a static property.
 */
namespace WatchfulModels.Utilities;

public class AppVersionInfo
{
    public static string AppVersion => "1.0.50";
}
