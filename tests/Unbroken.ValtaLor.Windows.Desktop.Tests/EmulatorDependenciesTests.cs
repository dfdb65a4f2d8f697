using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

public class EmulatorDependenciesTests
{
    [Fact]
    public void RequiredBiosIsLookedForWhereRetroArchsConfigSaysAndByMd5()
    {
        var folder = Path.Combine(Path.GetTempPath(), "bios-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            var emulator = new Emulator { Title = "RetroArch", ApplicationPath = Path.Combine(folder, "retroarch.exe") };
            File.WriteAllText(emulator.ApplicationPath, string.Empty);
            File.WriteAllText(Path.Combine(folder, "retroarch.cfg"), "system_directory = \":\\bios\"\n");
            Root.DataManager.Emulators.TryAdd(emulator.Id, emulator);
            var game = new Game { Title = "Neo", Platform = "SNK Neo Geo AES", EmulatorId = emulator.Id };

            Assert.False(EmulatorDependencies.HasAllRequiredDependencies(game));
            Directory.CreateDirectory(Path.Combine(folder, "bios"));
            File.WriteAllText(Path.Combine(folder, "bios", "neogeo.zip"), "bios");
            Assert.True(EmulatorDependencies.HasAllRequiredDependencies(game));

            // A copy elsewhere counts only with a good hash
            var other = Path.Combine(folder, "downloads");
            Directory.CreateDirectory(other);
            File.WriteAllText(Path.Combine(other, "x.bin"), "bad");
            string md5;
            using (var hash = MD5.Create())
                md5 = string.Concat(hash.ComputeHash(Encoding.ASCII.GetBytes("good")).Select(b => b.ToString("x2")));
            var wrapper = new EmulatorDependencies.DependencyWrapper(new EmulatorBiosFile { RelativePath = "bios\\x.bin", Md5Hashes = new[] { md5 }, Required = true }, emulator.ApplicationPath, null);
            wrapper.UpdateIndicator(other);
            Assert.False(wrapper.IsSatisfied);
            File.WriteAllText(Path.Combine(other, "x.bin"), "good");
            wrapper.UpdateIndicator(other, true);
            Assert.Equal(Path.Combine(other, "x.bin"), wrapper.TempFileLocation);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
