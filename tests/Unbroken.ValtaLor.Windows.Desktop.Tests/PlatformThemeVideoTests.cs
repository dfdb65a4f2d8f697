using System;
using System.IO;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class PlatformThemeVideoTests
    {
        // The theme video download hands the video's address to GetNewPlatformVideoPath: the new file is
        // Videos/Platforms/<name> with the address's extension, in a folder that exists, where the platform's video is looked for.
        [Fact]
        public void ANewThemeVideoIsNamedAfterThePlatformWithTheExtensionOfItsAddress()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-themevideo-" + Guid.NewGuid().ToString("N"));
            var previousRoot = NamingHelper.RootFolder;
            NamingHelper.RootFolder = root;
            try
            {
                PlatformBase platform = new Platform("Arcade");

                var path = platform.GetNewPlatformVideoPath("https://videos.example/platforms/Arcade%20Theme.mp4?size=hd");

                Assert.Equal(Path.Combine("Videos", "Platforms", "Arcade.mp4"), path);
                var full = Path.Combine(root, path);
                Assert.True(Directory.Exists(Path.GetDirectoryName(full)));
                File.WriteAllText(full, "x");
                Assert.Equal(full, platform.GetPlatformVideoPath(false, true));
            }
            finally
            {
                NamingHelper.RootFolder = previousRoot;
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
