using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class MediaCleanUpTests
    {
        // Clean up media offers only the files that no game takes by its own rule: a picture named after the game's
        // application file (as Game.FindMediaFiles takes it) stays, as do "-01" numbered pictures of the title.
        [Fact]
        public void CleanUpKeepsTheFilesAGameTakesAsItsMedia()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-cleanup-" + Guid.NewGuid().ToString("N"));
            var previousRoot = NamingHelper.RootFolder;
            var previous = Root.DataManager;
            NamingHelper.RootFolder = root;
            Root.DataManager = new DataManager(root);
            try
            {
                var game = new Game { Title = "Super Mario Bros.", Platform = "NES", ApplicationPath = Path.Combine("Games", "NES", "smb (USA).nes") };
                Root.DataManager.Games.TryAdd(game.Id, game);
                var folder = game.GetImagesFolder("Box - Front");
                Directory.CreateDirectory(folder);
                var byApplication = Path.Combine(folder, "smb (USA)-01.png");
                var unused = Path.Combine(folder, "Zelda-01.png");
                foreach (var file in new[] { byApplication, Path.Combine(folder, "Super Mario Bros-1.png"), unused })
                    File.WriteAllText(file, "x");

                var found = MediaCleanUp.FindUnusedFiles(new[] { "NES" }, true, false, false, false, false);

                Assert.Contains(byApplication, game.GetImageFilePaths("Box - Front"));
                Assert.Equal(new[] { unused }, found.ToArray());
            }
            finally
            {
                Root.DataManager = previous;
                NamingHelper.RootFolder = previousRoot;
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
