using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class RomImportTests
    {
        // A folder of ROM files becomes the import operations that the ROM import wizard hands to the import run (GetGame):
        // one per title (regions and discs combined), the .bin tracks of .cue sheets, manuals and images left out.
        [Fact]
        public void AFolderOfRomFilesBecomesOneOperationPerGame()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vl-romimport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Sub"));
            foreach (var name in new[] { "Sonic (USA).md", "Sonic (Europe).md", "Game (Disc 1).bin", "Game (Disc 2).bin", "Manual.pdf", "cover.png", Path.Combine("Sub", "Tetris.gb") })
                File.WriteAllText(Path.Combine(folder, name), "x");
            foreach (var disc in new[] { 1, 2 })
                File.WriteAllText(Path.Combine(folder, $"Game (Disc {disc}).cue"), $"FILE \"Game (Disc {disc}).bin\" BINARY\r\n  TRACK 01 MODE1/2352\r\n");

            var previous = Root.DataManager;
            Root.DataManager = new DataManager(folder);
            try
            {
                var task = new RomImportTask(ImportCopyMode.None, false, false, false, null, null, false, false, null);

                Assert.Equal(3, task.AddRomFiles("Sega Genesis", new[] { folder }, "emu-1"));

                var operations = task.Operations["Sega Genesis"].Cast<RomImportOperation>().OrderBy(o => o.Name).ToList();
                Assert.Equal(new[] { "Game", "Sonic", "Tetris" }, operations.Select(o => o.Name).ToArray());
                Assert.All(operations, o => Assert.Equal("emu-1", o.EmulatorId));
                Assert.Equal(new[] { "Game (Disc 1).cue", "Game (Disc 2).cue" }, operations[0].CombinedRomFileNames.Select(Path.GetFileName).OrderBy(n => n).ToArray());
                Assert.Equal(2, operations[1].CombinedRomFileNames.Count);
                Assert.Equal("Sonic (USA).md", Path.GetFileName(operations[1].FilePath));
                Assert.Null(operations[2].CombinedRomFileNames);
            }
            finally
            {
                Root.DataManager = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
