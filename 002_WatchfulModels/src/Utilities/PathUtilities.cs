using System.IO;

namespace WatchfulModels.Utilities;

/// <summary>
/// Folders under the app-data folder (FolderInfo): the imported tile files and the log files.
/// </summary>
public static class PathUtilities
{
    public static string GetApplicationDataTilefileFolder() => Path.Join(FolderInfo.GetAppDataFolder(), "TileFiles");

    public static string GetApplicationDataLogsFolder() => Path.Join(FolderInfo.GetAppDataFolder(), "Logs");
}
