using System.IO;
using Unbroken.ValtaLor.Windows.Desktop;
using Xunit;

public class DosBoxConfigTests
{
    [Fact]
    public void SettingsAndAutoexecWrittenToAConfFileAreReadBack()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[sdl]\r\n# comment=kept\r\nfullscreen=false\r\n\r\n[cpu]\r\ncore=auto\r\n\r\n[dosbox]\r\nmachine=svga_s3\r\n\r\n[autoexec]\r\nmount c c:\\games\r\n");
        try
        {
            var ini = new IniFile(path);
            ini.WriteValue("sdl", "fullscreen", "true");
            ini.WriteValue("cpu", "cycles", "max");
            ini.WriteValue("DOSBOX", "memsize", "32");
            ini.WriteAutoexec("mount c c:\\dos\r\nc:\r\ngame.exe");

            var reread = new IniFile(path);
            Assert.Equal("true", reread.ReadValue("sdl", "fullscreen"));
            Assert.Equal("max", reread.ReadValue("cpu", "cycles"));
            Assert.Equal("svga_s3", reread.ReadValue("dosbox", "machine"));
            Assert.Equal("32", reread.ReadValue("dosbox", "memsize"));
            Assert.Null(reread.ReadValue("sdl", "output"));
            Assert.Contains("# comment=kept", File.ReadAllText(path));
            Assert.EndsWith("game.exe", reread.ReadAutoexec());
            Assert.DoesNotContain("c:\\games", reread.ReadAutoexec());
        }
        finally
        {
            File.Delete(path);
        }
    }
}
