/*
 * Gives the app's data root: a Watchful folder under local application data.
 */
using System.IO;

namespace WatchfulModels.Utilities;

public static class FolderInfo
{
    public static string GetAppDataFolder() =>
        Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Watchful");
}
