using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class BulkImageDownloaderTests
    {
        [Fact]
        public void ProcessQueueSavesAnImageFromAFileUrlIntoTheGamesImagesFolder()
        {
            var platform = "Test Platform " + Guid.NewGuid().ToString("N");
            var source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            File.WriteAllBytes(source, png);
            var game = new Game { Title = "Space: Quest", Platform = platform };
            try
            {
                BulkImageDownloader.SuccessfulDownloads = 0;
                BulkImageDownloader.Queue(game, new[] { new BulkImageDownloader.Download(game.Id, new Uri(source).AbsoluteUri, "Box - Front") }, false, null);
                Assert.True(BulkImageDownloader.RequiresProcessing);

                string savedType = null;
                Assert.True(BulkImageDownloader.ProcessQueue(() => false, null, null, null, (g, t) => savedType = t));

                var saved = game.GetImageFilePathsForAllRegions("Box - Front").Single();
                Assert.Equal(Path.Combine(NamingHelper.RootFolder, "Images", platform, "Box - Front"), Path.GetDirectoryName(saved));
                Assert.Equal(".png", Path.GetExtension(saved));
                Assert.Equal(png, File.ReadAllBytes(saved));
                Assert.Equal("Box - Front", savedType);
                Assert.Equal(1, BulkImageDownloader.SuccessfulDownloads);
                Assert.False(BulkImageDownloader.RequiresProcessing);
            }
            finally
            {
                File.Delete(source);
                var folder = Path.Combine(NamingHelper.RootFolder, "Images", platform);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
