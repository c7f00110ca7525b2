/*
 * Plays the embedded alert and alarm sounds through SoundPlayer only on Windows; elsewhere both
 * methods do nothing, and Play returns without waiting for the sound to finish.
 */
using WatchfulCore;
using WatchfulCore.Properties;
using System.Media;

namespace WatchfulCore.Sounds
{
    public static class AppSounds
    {
        public static void Alert()
        {
            if (WatchfulModels.HelperOS.OperatingSystem.IsWindows())
            {
                new SoundPlayer(Resources.WatchfulAlert1).Play();
            }
        }
        public static void Alarm()
        {
            if (WatchfulModels.HelperOS.OperatingSystem.IsWindows())
            {
                new SoundPlayer(Resources.AlertNear).Play();
            }
        }
    }
}
