namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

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

        /// <summary>
        /// At ValtaLor's start: starts the startup applications set to start with it (Options, Startup Applications), each as a
        /// game's own application is started; one whose program already runs is not started again unless it allows multiple instances.
        /// </summary>
        public static void StartAll()
        {
            foreach (var app in Root.DataManager.StartupAppSettings.Values.Where(a => a.StartWithValtaLor && !string.IsNullOrWhiteSpace(a.ApplicationPath)))
            {
                if (!app.AllowMultipleInstances && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(FileHelper.GetFullPath(app.ApplicationPath))).Length > 0)
                    continue;
                try
                {
                    Process.Start(GameLaunching.GetApplicationStartInfo(app.ApplicationPath, app.CommandLine))?.Dispose();
                }
                catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
        }
    }

    /// <summary>
    /// The BigBox settings that the desktop program changes too.
    /// </summary>
    public class BigBoxSettings
    {
        public bool LedBlinkyDontStartScreensaver { get; set; }
    }
}
