using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    // The imports' moves into the games folders of a new library, where no Games/<platform> folder exists yet.
    public class ImportMoveTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-moves-" + Guid.NewGuid().ToString("N"));
        private readonly DataManager m_Previous = Root.DataManager;

        public ImportMoveTests()
        {
            NamingHelper.RootFolder = m_Root;
            Root.DataManager = new DataManager(m_Root);
        }

        public void Dispose()
        {
            Root.DataManager = m_Previous;
            if (Directory.Exists(m_Root))
                Directory.Delete(m_Root, true);
        }

        private string MakeFolder(string name, string file)
        {
            var folder = Path.Combine(m_Root, "Downloads", name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), "x");
            return folder;
        }

        [Fact]
        public void AnMsDosGameIsMovedIntoItsRenamedFolderUnderGamesMsDos()
        {
            var source = MakeFolder("DOOM", "DOOM.EXE");
            var game = new Game { Title = "Doom", ReleaseDate = new DateTime(1993, 12, 10), RootFolder = source, ApplicationPath = Path.Combine(source, "DOOM.EXE") };
            var task = new DosImportTask(ImportCopyMode.MoveAll, false, false, false, false, false, false, true, null, null, false, false, null);

            task.MoveOrCopyGameFolder(game, "MS-DOS", null);

            var target = Path.Combine(m_Root, "Games", "MS-DOS", "Doom [1993]");
            Assert.True(File.Exists(Path.Combine(target, "DOOM.EXE")));
            Assert.False(Directory.Exists(source));
            Assert.Equal(Path.Combine("Games", "MS-DOS", "Doom [1993]"), game.RootFolder);
            Assert.Equal(Path.Combine("Games", "MS-DOS", "Doom [1993]", "DOOM.EXE"), game.ApplicationPath);
        }

        [Fact]
        public void AFolderOfRomFilesIsMovedIntoThePlatformFolderUnderAFreeName()
        {
            var task = new RomImportTask(ImportCopyMode.MoveAll, false, false, false, null, null, false, false, null);

            var first = task.MoveOrCopyRomFolder(MakeFolder("Final Fantasy VII", "disc1.cue"), "Sony Playstation", null);
            var second = task.MoveOrCopyRomFolder(MakeFolder(Path.Combine("other", "Final Fantasy VII"), "disc2.cue"), "Sony Playstation", null);

            var platformFolder = Path.Combine(m_Root, "Games", "Sony Playstation");
            Assert.Equal(Path.Combine(platformFolder, "Final Fantasy VII"), first);
            Assert.Equal(Path.Combine(platformFolder, "Final Fantasy VII-01"), second);
            Assert.True(File.Exists(Path.Combine(first, "disc1.cue")));
            Assert.True(File.Exists(Path.Combine(second, "disc2.cue")));
            Assert.Equal(Path.Combine(platformFolder, "Dr. Mario"), task.MoveOrCopyRomFolder(MakeFolder("Dr. Mario", "rom.cue"), "Sony Playstation", null));
        }
    }
}
