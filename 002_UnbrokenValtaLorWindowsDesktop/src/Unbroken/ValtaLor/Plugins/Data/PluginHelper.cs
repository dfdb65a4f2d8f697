namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// What the program hands to plugins. (PluginHelper.DataManager is declared in the licence part of this partial class.)
    /// </summary>
    public static partial class PluginHelper
    {
        public static IValtaLorMainViewModel ValtaLorMainViewModel { get; set; }
    }
}
