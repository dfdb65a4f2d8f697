namespace Unbroken.ValtaLor.Windows.Integrations.Uplay
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// Ubisoft Connect on this computer: the launcher and the games installed through it, as its registry entries say
    /// (Ubisoft\Launcher and its Installs\&lt;id&gt; keys, each with the game's InstallDir).
    /// </summary>
    public static partial class Uplay
    {
        private const string LauncherKey = @"SOFTWARE\WOW6432Node\Ubisoft\Launcher";

        /// <summary>Whether the Ubisoft Connect app is installed: its registry entry names its folder.</summary>
        public static bool IsInstalled
        {
            get
            {
                try
                {
                    using (var launcher = Registry.LocalMachine.OpenSubKey(LauncherKey))
                        return !string.IsNullOrWhiteSpace(launcher?.GetValue("InstallDir") as string);
                }
                catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>Installed Ubisoft games: id to name (the name of the game's install folder).</summary>
        public static Dictionary<string, string> GetInstalledIds()
        {
            try
            {
                using (var launcher = Registry.LocalMachine.OpenSubKey(LauncherKey))
                    return GetInstalledIds(launcher);
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>The games of the launcher's Installs key whose install folder is there.</summary>
        internal static Dictionary<string, string> GetInstalledIds(RegistryKey launcher)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var installs = launcher?.OpenSubKey("Installs"))
            {
                foreach (var id in installs?.GetSubKeyNames() ?? new string[0])
                {
                    using (var game = installs.OpenSubKey(id))
                    {
                        var folder = (game?.GetValue("InstallDir") as string)?.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
                        if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                            result[id] = Path.GetFileName(folder);
                    }
                }
            }

            return result;
        }
    }
}
