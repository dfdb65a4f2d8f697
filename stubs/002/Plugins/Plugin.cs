// Stand-in for the online plugin catalog (the web site's list of published plugins with their versions).
// No server is reached here: the catalog lists no plugins, so none has an update.
namespace Unbroken.ValtaLor.Plugins
{
    using System.Collections.Generic;

    /// <summary>A plugin published in the online catalog.</summary>
    public class Plugin
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public string Version { get; set; }
        public string InstalledVersion { get; set; }

        /// <summary>The system the plugin is built for ("Windows", "Android").</summary>
        public string OperatingSystemFamily { get; set; }

        public string Url { get; set; }

        public bool IsInstalled => !string.IsNullOrEmpty(InstalledVersion);

        /// <summary>Installed, and the catalog has a newer version.</summary>
        public bool HasUpdates => IsInstalled && !string.IsNullOrEmpty(Version) && Version != InstalledVersion;

        /// <summary>The catalog's plugins, with the installed version of each filled in; null when the catalog can't be read.</summary>
        public static List<Plugin> GetAllPlugins() => new List<Plugin>();
    }
}
