using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests;

public class StringsTests
{
    private static string Src(string path) =>
        Path.Combine(SolutionDir(), "002_UnbrokenValtaLorWindowsDesktop", "src", path);

    private static string SolutionDir()
    {
        var dir = new DirectoryInfo(Directory.GetCurrentDirectory());
        while (!File.Exists(Path.Combine(dir.FullName, "ValtaLor.sln"))) dir = dir.Parent;
        return dir.FullName;
    }

    [Fact]
    public void EveryStringAndResourceLoadsAtRunTime()
    {
        var names = XDocument.Load(Src("Unbroken/ValtaLor/Properties/Strings.resx")).Root.Elements("data").Select(d => (string)d.Attribute("name")).ToList();
        Assert.True(names.Count > 1000);
        Assert.All(names, n => Assert.False(string.IsNullOrWhiteSpace(Unbroken.ValtaLor.Properties.Strings.ResourceManager.GetString(n, CultureInfo.InvariantCulture)), n));
        Assert.Equal(Unbroken.ValtaLor.Properties.Strings.LabelVersion, Desktop.Properties.Strings.LabelVersion);
        Assert.Equal("Version 1.2", string.Format(Desktop.Properties.Strings.LabelVersion, "1.2"));

        var desktop = Desktop.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true).Cast<DictionaryEntry>().ToList();
        Assert.Equal(XDocument.Load(Src("Properties/Resources.resx")).Root.Elements("data").Count(), desktop.Count);
        Assert.Equal(128, Desktop.Properties.Resources.Logo128.Width);
        Assert.NotNull(Desktop.Properties.Resources.Error);
        Assert.IsType<Icon>(Desktop.Properties.Resources.Mame);
        Assert.NotEmpty(Desktop.Properties.Resources.ReadMe);
        Assert.NotEmpty(Desktop.Properties.Resources.Welcome);
        Assert.All(desktop, e => Assert.True(e.Value is Bitmap || e.Value is Icon || e.Value is byte[] || e.Value is string, (string)e.Key));
        Assert.NotNull(Icon.FromHandle(Windows.Properties.Resources.DosBox.GetHicon()));
        Assert.Equal(32, Windows.Properties.Resources.ValtaLor.Width);
    }
}
