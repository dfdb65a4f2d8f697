// Stand-in for the online plugin catalog (the web site's list of published plugins with their versions).
// No server is reached here: the catalog lists no plugins. What is installed, and which plugin has an update, is
// worked out by the real code (src/Unbroken/ValtaLor/Plugins/Plugin.cs).
namespace Unbroken.ValtaLor.Plugins
{
    using System.Collections.Generic;

    public partial class Plugin
    {
        /// <summary>The catalog's plugins as the web site lists them; null when it can't be read.</summary>
        private static List<Plugin> GetCatalog() => new List<Plugin>();
    }
}
