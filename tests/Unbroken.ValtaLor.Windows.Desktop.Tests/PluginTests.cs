using System;
using System.IO;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    /// <summary>A game menu plugin, for the plugin loader to find in a copy of this assembly.</summary>
    public class TestGameMenuPlugin : IGameMenuItemPlugin
    {
        public void OnSelected(IGame selectedGame)
        {
        }

        public void OnSelected(IGame[] selectedGames)
        {
        }
    }

    public class PluginTests
    {
        [Fact]
        public void PluginsAreMadeFromTheAssembliesInThePluginsFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vl-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Sub"));
            try
            {
                File.Copy(typeof(TestGameMenuPlugin).Assembly.Location, Path.Combine(folder, "Sub", "TestPlugin.dll"));
                File.WriteAllText(Path.Combine(folder, "not-an-assembly.dll"), "MZ");

                var plugins = Root.LoadPlugins(folder);

                var plugin = Assert.Single(plugins);
                Assert.Equal(typeof(TestGameMenuPlugin).FullName, plugin.GetType().FullName);
                Assert.IsAssignableFrom<IGameMenuItemPlugin>(plugin);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("1.3", "1.2.0.0", true)]
        [InlineData("1.2", "1.2.0.0", false)]
        [InlineData("1.10", "1.9", true)]
        [InlineData("2.0", null, false)]
        public void AnInstalledPluginHasAnUpdateWhenTheCatalogsVersionIsNewer(string catalogVersion, string installedVersion, bool hasUpdates)
        {
            Assert.Equal(hasUpdates, new Plugin { Version = catalogVersion, InstalledVersion = installedVersion }.HasUpdates);
        }
    }
}
