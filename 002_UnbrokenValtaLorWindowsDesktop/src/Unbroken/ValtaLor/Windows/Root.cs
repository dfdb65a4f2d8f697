namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;
    using Unbroken.ValtaLor.Logging;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The program's shared state: the library (loaded from the Data folder on first use), the log, and small helpers.
    /// </summary>
    public static partial class Root
    {
        private static DataManager dataManager;
        private static Logger logging;

        /// <summary>The user's library and settings.</summary>
        public static DataManager DataManager
        {
            get => dataManager ?? (dataManager = new DataManager());
            set => dataManager = value;
        }

        public static Logger Logging => logging ?? (logging = new Logger(Path.Combine(NamingHelper.RootFolder, "Logs", "Debug.log")));

        public static Random Random { get; } = new Random();

        /// <summary>The program's version, e.g. "1.2.0".</summary>
        public static string Version { get; } = GetVersion();

        /// <summary>The handle of the main window, set when it opens.</summary>
        public static IntPtr MainWindowHandle { get; set; }

        /// <summary>Whether the program runs under Wine on Linux (Wine adds its own registry key).</summary>
        public static bool IsLinuxWine { get; } = DetectWine();

        /// <summary>Opens a web page in the user's browser.</summary>
        public static void OpenWebLink(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logging.PublishIgnoredException(ex, "Could not open " + url);
            }
        }

        private static string GetVersion()
        {
            var version = (Assembly.GetEntryAssembly() ?? typeof(Root).Assembly).GetName().Version;
            return version == null ? "0.0.0" : $"{version.Major}.{version.Minor}.{version.Build}";
        }

        private static bool DetectWine()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Wine"))
                {
                    return key != null;
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is IOException)
            {
                return false;
            }
        }
    }
}
