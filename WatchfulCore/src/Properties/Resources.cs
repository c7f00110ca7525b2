namespace WatchfulCore.Properties
{
    /// <summary>
    /// The alert sounds, embedded in this assembly. The two .wav files beside this one are blank
    /// placeholders: the art is not part of this project.
    /// </summary>
    internal static class Resources
    {
        public static Stream WatchfulAlert1 => Open("WatchfulAlert1.wav");
        public static Stream AlertNear => Open("AlertNear.wav");

        private static Stream Open(string name) =>
            typeof(Resources).Assembly.GetManifestResourceStream($"WatchfulCore.Properties.{name}")!;
    }
}
