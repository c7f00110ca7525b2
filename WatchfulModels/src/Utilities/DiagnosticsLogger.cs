/*
 * Writes snapshots of the process's resource use to a per-day diagnostics file under the app's
 * Logs folder. WriteMemoryUsageLog is static and can be called on its own, as the crash logger
 * does. Start instead schedules it on a timer that repeats every two minutes. CreateMessage builds
 * each snapshot from CPU usage (Windows only), working set and GC figures, with byte counts
 * formatted by FormatBytes.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Text;

namespace WatchfulModels.Utilities;

public class DiagnosticsLogger
{
    private Timer timer;

    private static string CreateMessage(string tag)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}][{tag}]:");
        var cPURaw = "Not Available";
        
        if (OperatingSystem.IsWindows()){
                cPURaw = GetCpuUsage();
           }
        stringBuilder.AppendLine($"    Current CPU Usage: {cPURaw}");
       
        var longValue = Process.GetCurrentProcess().WorkingSet64;
        stringBuilder.AppendLine($"    Current Memory Usage: {FormatBytes(longValue, 2)}");
        var totalMemory = GC.GetTotalMemory(forceFullCollection: false);
        stringBuilder.AppendLine($"    GC Current Memory Usage: {FormatBytes(totalMemory, 2)}");

        stringBuilder.Append($"    GC Total Allocated Memory: {FormatBytes(GC.GetTotalAllocatedBytes(precise: false), 2)}");

        return stringBuilder.ToString();
    }

    [SupportedOSPlatform("windows")]
    private static string GetCpuUsage()
    {
        // The first NextValue only primes the counter. The second, taken after blocking the
        // calling thread for one second, measures use over that interval. The raw value adds up
        // across cores, so it is divided by the processor count and floored: 150 on 4 cores gives
        // 37%.
        var cpuCounter = new PerformanceCounter("Process", "% Processor Time", Process.GetCurrentProcess().ProcessName);
        cpuCounter.NextValue();
        System.Threading.Thread.Sleep(1000);
        var cpuUsage = cpuCounter.NextValue(); // .NextValue() ensures that it's not 0%
        return $"{Math.Floor(cpuUsage / Environment.ProcessorCount)}% of all processors";
    }

    private void TimerElapsed(object state)
    {
        WriteMemoryUsageLog("DIAGNOSTICS");
    }

    public void Start()
    {
        // Fires once immediately and then every two minutes. The field keeps the timer referenced
        // so the garbage collector does not reclaim it.
        timer = new Timer(TimerElapsed, null, TimeSpan.FromMinutes(0), TimeSpan.FromMinutes(2));
    }

    public static void WriteMemoryUsageLog(string tag)
    {
        // Creates the Logs folder before the file is opened; this does nothing if the folder
        // already exists. The file name carries the local date, so each day starts a new file.
        var createDirectory = Directory.CreateDirectory(Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Watchful", "Logs"));
        var path = Path.Combine(FolderInfo.GetAppDataFolder(), "Logs", $"{DateTime.Now:yyyy_MM_dd}_diagnostics.txt");
        if (!File.Exists(path))
        {
            File.Create(path).Dispose();
        }
        using var streamWriter = File.AppendText(path);
        streamWriter.Write($"{CreateMessage(tag)}{Environment.NewLine}");
    }

    private static string FormatBytes(long bytes, int decimals = 2)
    {
        // The unit index is floor(log base 1024 of bytes), so 1536 gives index 1 and "1.5 KB". A
        // long tops out near 8 EB, which keeps the index at 6 or below.
        if (bytes <= 0) return "0 Bytes";

        const int k = 1024;
        string[] sizes = new[] { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        var i = (int)Math.Floor(Math.Log(bytes) / Math.Log(k));
        return $"{Math.Round(bytes / Math.Pow(k, i), decimals)} {sizes[i]}";
    }
}
