namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// A program that is started together with ValtaLor and/or BigBox.
    /// </summary>
    public class StartupAppSettings
    {
        public string ApplicationPath { get; set; }
        public string CommandLine { get; set; }
        public bool AllowMultipleInstances { get; set; }
        public bool StartWithValtaLor { get; set; }
        public bool StartWithBigBox { get; set; }
    }

    /// <summary>
    /// The BigBox settings that the desktop program changes too.
    /// </summary>
    public class BigBoxSettings
    {
        public bool LedBlinkyDontStartScreensaver { get; set; }
    }
}
