using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Plugins.Data
{
    public static partial class PluginHelper
    {
        public static IDataManager DataManager { get; } = new PluginDataManager();

        private sealed class PluginDataManager : IDataManager
        {
            public bool IsRegistered => Root.StateManager.IsPremium;
        }
    }
}
