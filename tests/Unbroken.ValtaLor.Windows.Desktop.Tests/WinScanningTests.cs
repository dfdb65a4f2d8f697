using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class WinScanningTests
    {
        [Fact]
        public void ScanForNewRomsFindsOnlyTheFilesOfThePlatformFolderThatTheLibraryLacks()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vl-scan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Sub"));
            var known = Path.Combine(folder, "Known (USA).nes");
            var added = Path.Combine(folder, "Sub", "Added (Europe).nes");
            foreach (var file in new[] { known, added, Path.Combine(folder, "Manual.pdf") })
                File.WriteAllText(file, "x");

            var data = new DataManager(folder);
            var previous = Root.DataManager;
            Root.DataManager = data;
            try
            {
                var game = new Game { Title = "Known", Platform = "NES", ApplicationPath = known };
                data.Games.TryAdd(game.Id, game);
                WinScanning.FilePathCachePopulated = false;

                var found = WinScanning.ScanForNewRoms(new Platform("NES") { Folder = folder }, null);

                Assert.Equal(new[] { Path.GetFullPath(added) }, found.ToArray());
            }
            finally
            {
                Root.DataManager = previous;
                WinScanning.FilePathCachePopulated = false;
                Directory.Delete(folder, true);
            }
        }
    }
}
