/*
 * Appends a timestamped crash entry to a per-day crash file under the app's Logs folder. The entry
 * includes the exception's full string form. Before that, it writes a diagnostics snapshot tagged
 * BEFORE_CRASH to the separate diagnostics file.
 */
namespace WatchfulModels.Utilities;

public static class CrashLogger
{
    public static void WriteExceptionToCrashLog(Exception exception)
    {
        DiagnosticsLogger.WriteMemoryUsageLog("BEFORE_CRASH");
        var createDirectory = Directory.CreateDirectory(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Watchful", "Logs"));
        var path = Path.Combine(FolderInfo.GetAppDataFolder(), "Logs", $"{DateTime.Now:yyyy_MM_dd}_logs_crash.txt");
        if (!File.Exists(path))
        {
            File.Create(path).Dispose();
        }
    
        using StreamWriter streamWriter = File.AppendText(path);
        streamWriter.Write($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] A crash occurred:{exception}{Environment.NewLine}");
    }
}
