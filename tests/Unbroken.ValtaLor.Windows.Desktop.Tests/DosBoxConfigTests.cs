using System.IO;
using System.Text;
using Unbroken.ValtaLor.Windows.Native;
using Xunit;

// IniFile (first-commit, still listed as not compiling until the lead's next recount) reads and writes through these calls
public class DosBoxConfigTests
{
    [Fact]
    public void SettingsWrittenToADosBoxConfFileAreReadBack()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[sdl]\r\n# comment=kept\r\nfullscreen=false\r\n\r\n[cpu]\r\ncore=auto\r\n\r\n[dosbox]\r\nmachine=svga_s3\r\n\r\n[autoexec]\r\nmount c c:\\games\r\n");
        try
        {
            NativeMethods.WritePrivateProfileString("sdl", "fullscreen", "true", path);
            NativeMethods.WritePrivateProfileString("cpu", "cycles", "max", path);
            NativeMethods.WritePrivateProfileString("DOSBOX", "memsize", "32", path);

            Assert.Equal("true", Read("sdl", "fullscreen", path));
            Assert.Equal("max", Read("cpu", "cycles", path));
            Assert.Equal("svga_s3", Read("dosbox", "machine", path));
            Assert.Equal("32", Read("dosbox", "memsize", path));
            Assert.Equal("", Read("sdl", "output", path));
            var text = File.ReadAllText(path);
            Assert.Contains("# comment=kept", text);
            Assert.True(text.IndexOf("memsize=32") < text.IndexOf("[autoexec]"));
            Assert.EndsWith("mount c c:\\games", text.TrimEnd());
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static string Read(string section, string key, string path)
    {
        var result = new StringBuilder(255);
        NativeMethods.GetPrivateProfileString(section, key, string.Empty, result, 255, path);
        return result.ToString();
    }
}
