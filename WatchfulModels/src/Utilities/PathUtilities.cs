using System.IO;

namespace WatchfulModels.Utilities;

/// <summary>
/// Folders under the app-data folder (FolderInfo): the imported tile files (created when missing) and the log files.
/// </summary>
public static class PathUtilities
{
    public static string GetApplicationDataTilefileFolder() => Directory.CreateDirectory(Path.Join(FolderInfo.GetAppDataFolder(), "TileFiles")).FullName;

    public static string GetApplicationDataLogsFolder() => Path.Join(FolderInfo.GetAppDataFolder(), "Logs");
}
