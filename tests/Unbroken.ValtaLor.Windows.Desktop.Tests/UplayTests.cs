using System;
using System.IO;
using Microsoft.Win32;
using Unbroken.ValtaLor.Windows.Integrations.Uplay;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class UplayTests
    {
        [Fact]
        public void InstalledGamesAreTheLaunchersInstallsWhoseFolderIsThere()
        {
            var keyName = @"Software\vl-tests-" + Guid.NewGuid().ToString("N");
            var folder = Path.Combine(Path.GetTempPath(), "vl-uplay-" + Guid.NewGuid().ToString("N"), "Far Cry 5");
            Directory.CreateDirectory(folder);
            try
            {
                using (var launcher = Registry.CurrentUser.CreateSubKey(keyName))
                {
                    using (var game = launcher.CreateSubKey(@"Installs\635"))
                        game.SetValue("InstallDir", folder.Replace(Path.DirectorySeparatorChar, '/') + "/");
                    using (var gone = launcher.CreateSubKey(@"Installs\720"))
                        gone.SetValue("InstallDir", folder + " (removed)");

                    var installed = Uplay.GetInstalledIds(launcher);

                    Assert.Equal("Far Cry 5", Assert.Single(installed, g => g.Key == "635").Value);
                    Assert.False(installed.ContainsKey("720"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName, false);
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
