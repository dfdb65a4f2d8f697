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

        // The scan takes as games what the ROM import does: not the tracks of a .cue sheet the library has, not saves or
        // release notes, not the discs a .m3u playlist the library has lists, not the files inside a game that is a folder,
        // nor those under an MS-DOS game's root folder.
        [Fact]
        public void ScanForNewRomsUsesTheRomImportsRuleOfWhichFilesAreGames()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vl-scan-" + Guid.NewGuid().ToString("N"));
            var folderGame = Path.Combine(folder, "Folder Game");
            Directory.CreateDirectory(folderGame);
            var doom = Path.Combine(folder, "Doom");
            Directory.CreateDirectory(doom);
            var cue = Path.Combine(folder, "Disc Game.cue");
            File.WriteAllText(cue, "FILE \"Disc Game (Track 1).bin\" BINARY\r\n  TRACK 01 MODE1/2352\r\nFILE \"Disc Game (Track 2).bin\" BINARY\r\n");
            var added = Path.Combine(folder, "Added.nes");
            var m3u = Path.Combine(folder, "Multi.m3u");
            File.WriteAllText(m3u, "Multi (Disc 1).cue\r\nMulti (Disc 2).cue\r\n");
            foreach (var disc in new[] { 1, 2 })
                File.WriteAllText(Path.Combine(folder, $"Multi (Disc {disc}).cue"), $"FILE \"Multi (Disc {disc}).bin\" BINARY\r\n");
            foreach (var file in new[] { "Disc Game (Track 1).bin", "Disc Game (Track 2).bin", "notes.nfo", "Added.sav", "Added.nes", "Multi (Disc 1).bin", "Multi (Disc 2).bin", Path.Combine("Folder Game", "EBOOT.BIN"), Path.Combine("Folder Game", "data.pak"), Path.Combine("Doom", "DOOM.EXE"), Path.Combine("Doom", "DOOM.WAD"), Path.Combine("Doom", "SETUP.EXE") })
                File.WriteAllText(Path.Combine(folder, file), "x");

            var data = new DataManager(folder);
            var previous = Root.DataManager;
            Root.DataManager = data;
            try
            {
                foreach (var path in new[] { cue, m3u, folderGame })
                {
                    var game = new Game { Title = Path.GetFileNameWithoutExtension(path), Platform = "PS3", ApplicationPath = path };
                    data.Games.TryAdd(game.Id, game);
                }
                var dos = new Game { Title = "Doom", Platform = "MS-DOS", RootFolder = doom, ApplicationPath = Path.Combine(doom, "DOOM.EXE") };
                data.Games.TryAdd(dos.Id, dos);

                WinScanning.FilePathCachePopulated = false;

                var found = WinScanning.ScanForNewRoms(new Platform("PS3") { Folder = folder }, null);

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
