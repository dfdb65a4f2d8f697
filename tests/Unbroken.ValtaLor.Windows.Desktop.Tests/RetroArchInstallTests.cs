using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Search;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class RetroArchInstallTests
    {
        [Fact]
        public void TheDownloadedArchiveIsUnpackedAndBecomesAnEmulatorWithTheDatabasesPlatformsAndCores()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-retroarch-" + Guid.NewGuid().ToString("N"));
            var previousRoot = NamingHelper.RootFolder;
            var previousData = Root.DataManager;
            Directory.CreateDirectory(Path.Combine(root, "Metadata"));
            File.WriteAllText(Path.Combine(root, "Metadata", "Metadata.xml"),
                "<ValtaLor><Emulator><Name>RetroArch</Name><AutoHotkeyScript>$Esc::WinClose</AutoHotkeyScript></Emulator>" +
                "<EmulatorPlatform><Emulator>RetroArch</Emulator><Platform>Super Nintendo Entertainment System</Platform><CommandLine>-L \"cores\\snes9x_libretro.dll\"</CommandLine></EmulatorPlatform></ValtaLor>");
            // The archive as the download server gives it: the program in a folder of its own, the cores beside it
            var archive = Path.Combine(root, "RetroArch.zip");
            var content = Path.Combine(root, "download");
            Directory.CreateDirectory(Path.Combine(content, "RetroArch-Win64", "cores"));
            File.WriteAllText(Path.Combine(content, "RetroArch-Win64", "retroarch.exe"), "program");
            File.WriteAllText(Path.Combine(content, "RetroArch-Win64", "cores", "snes9x_libretro.dll"), "core");
            SevenZip.CreateArchive(archive, content, "*");
            try
            {
                NamingHelper.RootFolder = root;
                LocalDb.MetadataFolder = Path.Combine(root, "Metadata");
                LocalDbWindows.ForceMetadataRefresh();
                Root.DataManager = new DataManager(root);

                var emulator = RetroArch.InstallFromArchive(archive, Path.Combine(root, "Emulators", "RetroArch"), true);

                Assert.Equal("RetroArch", emulator.Title);
                Assert.Equal(Path.Combine("Emulators", "RetroArch", "RetroArch-Win64", "retroarch.exe"), emulator.ApplicationPath);
                Assert.True(File.Exists(Path.Combine(root, "Emulators", "RetroArch", "RetroArch-Win64", "cores", "snes9x_libretro.dll")));
                Assert.Equal("$Esc::WinClose", emulator.AutoHotkeyScript);
                var platform = emulator.Platforms.Single();
                Assert.Equal("Super Nintendo Entertainment System", platform.Platform);
                Assert.Equal("-L \"cores\\snes9x_libretro.dll\"", platform.CommandLine);
                Assert.True(platform.IsDefault);

                Assert.Throws<InvalidOperationException>(() => RetroArch.InstallFromArchive(Path.Combine(root, "Metadata", "Metadata.xml"), Path.Combine(root, "Other"), true));
            }
            finally
            {
                NamingHelper.RootFolder = previousRoot;
                Root.DataManager = previousData;
                LocalDb.MetadataFolder = Path.Combine(root, "missing");
                LocalDbWindows.ForceMetadataRefresh();
                Directory.Delete(root, true);
            }
        }
    }
}
