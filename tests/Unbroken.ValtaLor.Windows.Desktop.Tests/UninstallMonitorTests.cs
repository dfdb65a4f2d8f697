using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class UninstallMonitorTests
    {
        [Fact]
        public void TheMonitorSeesASteamGameLeaveTheLibraryFolder()
        {
            var steam = Path.Combine(Path.GetTempPath(), "vl-steam-" + Guid.NewGuid().ToString("N"));
            var manifest = Path.Combine(steam, "steamapps", "appmanifest_220.acf");
            Directory.CreateDirectory(Path.GetDirectoryName(manifest));
            File.WriteAllText(manifest, "\"AppState\"\n{\n\t\"appid\"\t\t\"220\"\n\t\"name\"\t\t\"Half-Life 2\"\n\t\"StateFlags\"\t\t\"4\"\n}\n");
            var previous = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valve\Steam", "SteamPath", null);
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Valve\Steam", "SteamPath", steam);
            var game = new Game { Title = "Half-Life 2", ApplicationPath = "steam://rungameid/220", Installed = true };
            var finished = new ManualResetEventSlim();
            Action<UninstallMonitor> onFinished = m => { if (m.AffectedGame == game) finished.Set(); };
            UninstallMonitor.MonitorFinished += onFinished;
            try
            {
                Assert.True(new UninstallMonitor(game, TimeSpan.FromSeconds(20)).Start());
                Thread.Sleep(500);
                Assert.True(UninstallMonitor.IsMonitoring(game));
                Assert.True(game.Installed);

                File.Delete(manifest);
                Assert.True(finished.Wait(10000));
                Assert.False(game.Installed);
            }
            finally
            {
                UninstallMonitor.MonitorFinished -= onFinished;
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
                {
                    if (previous == null)
                        key.DeleteValue("SteamPath", false);
                    else
                        key.SetValue("SteamPath", previous);
                }
                Directory.Delete(steam, true);
            }
        }
    }
}
