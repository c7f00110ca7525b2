/*
 * Static helpers that report whether the process runs on Windows, macOS or Linux, using
 * RuntimeInformation platform checks. Each check is independent, so on any other platform all
 * three return false.
 */
using System.Runtime.InteropServices;

namespace WatchfulModels
{
    public class HelperOS
    {
        public static class OperatingSystem
        {
            public static bool IsWindows() =>
                RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            public static bool IsMacOS() =>
                RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

            public static bool IsLinux() =>
                RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }
    }
}
