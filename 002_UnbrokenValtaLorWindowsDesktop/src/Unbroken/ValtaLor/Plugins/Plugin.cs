namespace Unbroken.ValtaLor.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows;

    /// <summary>A plugin published in the online catalog, with the version of it installed here, if any.</summary>
    public partial class Plugin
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
        public bool HasUpdates => IsInstalled && (System.Version.TryParse(Version, out var latest) && System.Version.TryParse(InstalledVersion, out var installed)
            ? latest > installed
            : !string.IsNullOrEmpty(Version) && Version != InstalledVersion);

        /// <summary>
        /// The catalog's plugins, each with the version of the loaded plugin assembly of its name filled in; null when the catalog can't be read.
        /// </summary>
        public static List<Plugin> GetAllPlugins()
        {
            var catalog = GetCatalog();
            if (catalog == null)
                return null;

            var installed = Root.LoadedPlugins
                .Select(p => p.GetType().Assembly.GetName())
                .GroupBy(a => a.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().Version.ToString(), StringComparer.OrdinalIgnoreCase);
            foreach (var plugin in catalog)
            {
                if (plugin.Name != null && installed.TryGetValue(plugin.Name, out var version))
                    plugin.InstalledVersion = version;
            }

            return catalog;
        }
    }
}
