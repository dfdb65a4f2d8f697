using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class PlatformRenameTests
    {
        // A rename in the platform dialog sets the platform's name (the library's dictionaries ignore case, so adding the
        // new name does nothing); the callers then move the games and take the old name out: a rename that only changes
        // the letter case keeps the platform, under the new name, after a save and a fresh load.
        [Fact]
        public void ARenameThatOnlyChangesLetterCaseKeepsThePlatform()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-rename-" + Guid.NewGuid().ToString("N"));
            try
            {
                var data = new DataManager(root);
                var platform = new Platform("arcade");
                data.Platforms.TryAdd(platform.Name, platform);
                var game = new Game { Title = "Pac-Man", Platform = "arcade" };
                data.Games.TryAdd(game.Id, game);

                platform.Name = "Arcade";
                data.Platforms.TryAdd(platform.Name, platform);
                game.Platform = platform.Name;
                Assert.True(DataManager.RemoveRenamed(data.Platforms, "arcade", platform.Name, out PlatformBase removed));
                Assert.Same(platform, removed);
                data.Save(false);

                var loaded = new DataManager(root);
                Assert.Equal(new[] { "Arcade" }, loaded.Platforms.Values.Select(p => p.Name).ToArray());
                Assert.Equal("Arcade", loaded.Games[game.Id].Platform);

                var category = new PlatformCategory("Consoles");
                data.PlatformCategories.TryAdd(category.Name, category);
                category.Name = "Home Consoles";
                data.PlatformCategories.TryAdd(category.Name, category);
                DataManager.RemoveRenamed(data.PlatformCategories, "Consoles", category.Name, out category);
                Assert.Equal(new[] { "Home Consoles" }, data.PlatformCategories.Keys.ToArray());
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        // Renaming a platform with games: its emulator still runs them, and their media (looked up by the platform's
        // name) and manual paths follow to the new name's folders.
        [Fact]
        public void ARenamedPlatformKeepsItsEmulatorAndItsGamesMedia()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-rename-" + Guid.NewGuid().ToString("N"));
            NamingHelper.RootFolder = root;
            try
            {
                var data = new DataManager(root);
                var emulator = new Emulator { Title = "Mesen" };
                emulator.Platforms.Add(new EmulatorPlatform { Platform = "NES", IsDefault = true });
                data.Emulators.TryAdd(emulator.Id, emulator);
                var game = new Game { Title = "Zelda", Platform = "NES", ManualPath = Path.Combine("Manuals", "NES", "Zelda.pdf") };
                data.Games.TryAdd(game.Id, game);
                Directory.CreateDirectory(Path.Combine(root, "Images", "NES", "Box - Front"));
                File.WriteAllText(Path.Combine(root, "Images", "NES", "Box - Front", "Zelda-01.png"), "");
                Directory.CreateDirectory(Path.Combine(root, "Manuals", "NES"));
                File.WriteAllText(Path.Combine(root, "Manuals", "NES", "Zelda.pdf"), "");

                data.RenamePlatformLinks("NES", "Nintendo Entertainment System");
                game.Platform = "Nintendo Entertainment System";

                Assert.Same(emulator, data.GetDefaultEmulatorForPlatform(game.Platform));
                Assert.Single(game.GetImageFilePaths("Box - Front", null));
                Assert.True(File.Exists(FileHelper.GetFullPath(game.ManualPath)));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
