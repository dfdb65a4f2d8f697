using System;
using System.IO;
using System.Linq;
using Unbroken.Records;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.ImagePacks;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

public class ImagePackTests
{
    [Fact]
    public void AnExportedImagePackIsMatchedBackToItsGames()
    {
        var work = Path.Combine(Path.GetTempPath(), "imagepack-test-" + Guid.NewGuid().ToString("N"));
        var platform = "Image Pack Test " + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(work);
        try
        {
            var byId = new Game { Title = "Some: Game", Platform = platform, ValtaLorDbId = 4242 };
            var byTitle = new Game { Title = "Other Game", Platform = platform, ApplicationPath = "roms/og-rom.zip" };
            Root.DataManager.Games.TryAdd(byId.Id, byId);
            Root.DataManager.Games.TryAdd(byTitle.Id, byTitle);
            var png = Path.Combine(work, "box.png");
            File.WriteAllBytes(png, new byte[] { 137, 80, 78, 71 });

            Assert.True(ImagePackHelp.CreateFile(work, "pack.zip",
                new[] { new ImagePackItem(byId.Title, png, "4242"), new ImagePackItem(byTitle.Title, png, null) }, out var error));
            Assert.Null(error);
            var unpacked = Path.Combine(work, "unpacked");
            Assert.True(SevenZip.Extract(Path.Combine(work, "pack.zip"), unpacked));

            var records = ImagePackRecord.CreateIndex(unpacked, Path.Combine(work, "target"), platform, "Box - Front");
            Assert.Equal(2, records.Count);
            Assert.EndsWith("[4242].png", records.Single(r => r.Game == byId).FilePath);
            Assert.Equal(Path.Combine(work, "target", "Other Game.png"), records.Single(r => r.Game == byTitle).GetTargetPath());
        }
        finally
        {
            Directory.Delete(work, true);
        }
    }

    // Two games of one title, one with no program file: both images go in the pack and both come back to their games.
    [Fact]
    public void GamesOfOneTitleAreExportedAndMatchedBackEach()
    {
        var work = Path.Combine(Path.GetTempPath(), "imagepack-twins-" + Guid.NewGuid().ToString("N"));
        var platform = "Image Pack Twins " + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(work);
        try
        {
            var withFile = new Game { Title = "Tetris", Platform = platform, ApplicationPath = "roms/tetris-a.zip" };
            var withoutFile = new Game { Title = "Tetris", Platform = platform };
            Root.DataManager.Games.TryAdd(withFile.Id, withFile);
            Root.DataManager.Games.TryAdd(withoutFile.Id, withoutFile);
            var png = Path.Combine(work, "box.png");
            File.WriteAllBytes(png, new byte[] { 137, 80, 78, 71 });

            Assert.True(ImagePackHelp.CreateFile(work, "pack.zip",
                new[] { new ImagePackItem(withFile.Title, png, null), new ImagePackItem(withoutFile.Title, png, null) }, out var error), error);
            var unpacked = Path.Combine(work, "unpacked");
            Assert.True(SevenZip.Extract(Path.Combine(work, "pack.zip"), unpacked));

            var records = ImagePackRecord.CreateIndex(unpacked, Path.Combine(work, "target"), platform, "Box - Front");
            Assert.Equal(2, records.Count);
            Assert.Contains(records, r => r.Game == withFile && r.FilePath != null);
            Assert.Contains(records, r => r.Game == withoutFile && r.FilePath != null);
        }
        finally
        {
            Directory.Delete(work, true);
        }
    }

    // The wizard's copy modes as the import applies them, into an image type folder that does not exist yet.
    [Fact]
    public void AnImagePackImageSkipsReplacesOrIsAddedAsTheCopyModeAsks()
    {
        var work = Path.Combine(Path.GetTempPath(), "imagepack-mode-" + Guid.NewGuid().ToString("N"));
        Unbroken.ValtaLor.NamingHelper.RootFolder = work;
        Directory.CreateDirectory(work);
        try
        {
            var png = Path.Combine(work, "pack.png");
            File.WriteAllBytes(png, new byte[] { 137, 80, 78, 71, 1 });
            var errors = new System.Collections.Generic.List<string>();
            var game = new Game { Title = "Sonic", Platform = "Sega Genesis" };

            Assert.True(ImagePackHelp.ApplyImage(game, png, "Box - Front", null, DownloadMode.OnlyIfNoExisting, errors.Add));
            var first = Assert.Single(game.GetImageFilePathsForAllRegions("Box - Front"));

            Assert.False(ImagePackHelp.ApplyImage(game, png, "Box - Front", null, DownloadMode.GalleryLibrary, errors.Add));
            Assert.Single(game.GetImageFilePathsForAllRegions("Box - Front"));

            Assert.True(ImagePackHelp.ApplyImage(game, png, "Box - Front", null, DownloadMode.OnlyIfNoExisting, errors.Add));
            Assert.Equal(2, game.GetImageFilePathsForAllRegions("Box - Front").Length);

            Assert.True(ImagePackHelp.ApplyImage(game, png, "Box - Front", null, DownloadMode.GalleryReplace, errors.Add));
            Assert.Equal(new[] { first }, game.GetImageFilePathsForAllRegions("Box - Front"));
            Assert.Empty(errors);
        }
        finally
        {
            Directory.Delete(work, true);
        }
    }
}
