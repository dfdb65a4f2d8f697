using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests;

public class FormsTests
{
    private static T Field<T>(object form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

    [Fact]
    public void DosBoxConfigFormLoadsAGamesConfigAndSavesItsChanges()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[sdl]\r\nfullscreen=false\r\n\r\n[dosbox]\r\nmachine=svga_s3\r\nmemsize=16\r\n\r\n[cpu]\r\ncycles=auto\r\n\r\n[autoexec]\r\nmount c c:\\games\r\n");
        try
        {
            using (var form = new DosBoxConfigForm(path))
            {
                form.Show();
                var autoexec = form.Controls.Find("autoexecTextBox", true).Single();
                Assert.EndsWith("mount c c:\\games", autoexec.Text.Trim());
                var fullscreen = (CheckBox)form.Controls.Find("startFullscreenCheckBox", true).Single();
                Assert.False(fullscreen.Checked);
                fullscreen.Checked = true;
                autoexec.Text = "mount c c:\\dos\r\nc:";
                Field<Button>(form, "okButton").PerformClick();
            }

            var text = File.ReadAllText(path);
            Assert.Contains("fullscreen=true", text);
            Assert.Contains("machine=svga_s3", text);
            Assert.Contains("memsize=16", text);
            Assert.EndsWith("mount c c:\\dos\r\nc:", text.TrimEnd());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ShippedDefaultDosBoxConfigurationIsInTheProgramsFolderAndKeepsWhatTheFormSaves()
    {
        var path = Path.GetTempFileName();
        File.Copy(Path.Combine(Path.GetDirectoryName(typeof(DosBoxConfigForm).Assembly.Location), "ThirdParty", "DOSBox", "dosbox.conf"), path, true);
        try
        {
            using (var form = new DosBoxConfigForm(path))
            {
                form.Show();
                ((CheckBox)form.Controls.Find("startFullscreenCheckBox", true).Single()).Checked = true;
                form.Controls.Find("autoexecTextBox", true).Single().Text = "mount c c:\\dos";
                Field<Button>(form, "okButton").PerformClick();
            }

            var conf = new IniFile(path);
            Assert.Equal(new[] { "true", "svga_s3" }, new[] { conf.ReadValue("sdl", "fullscreen"), conf.ReadValue("dosbox", "machine") });
            Assert.EndsWith("[autoexec]\r\nmount c c:\\dos", File.ReadAllText(path).TrimEnd());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void DosBoxConfigFormSavesSettingsOfSectionsTheConfigLacksOrHasAfterAutoexec()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[sdl]\r\nfullscreen=false\r\n\r\n[autoexec]\r\nmount c c:\\games\r\n\r\n[render]\r\naspect=false\r\n");
        try
        {
            using (var form = new DosBoxConfigForm(path))
            {
                form.Show();
                Assert.EndsWith("mount c c:\\games", form.Controls.Find("autoexecTextBox", true).Single().Text);
                ((CheckBox)form.Controls.Find("aspectCorrectionCheckBox", true).Single()).Checked = true;
                Field<Button>(form, "okButton").PerformClick();
            }

            var conf = new IniFile(path);
            Assert.Equal(new[] { "true", "svga_s3" }, new[] { conf.ReadValue("render", "aspect"), conf.ReadValue("dosbox", "machine") });
            Assert.EndsWith("[autoexec]\r\n# This is run at startup, but ONLY IF the Application Path is not set.\r\n\r\nmount c c:\\games", File.ReadAllText(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ErrorsFormListsTheErrorsGiven()
    {
        using (var form = new ErrorsForm("Some downloads failed", new[] { "first error", " ", "second error" }))
        {
            form.Show();
            Assert.Equal(new[] { "first error", "second error" }, Field<ListBox>(form, "listBox").Items.Cast<string>());
            Assert.Equal("Some downloads failed", Field<Label>(form, "messageLabel").Text);
        }
    }

    [Fact]
    public void SplashFormShowsTheVersionAndStatus()
    {
        using (var form = new SplashForm())
        {
            form.Show();
            Application.DoEvents();
            form.UpdateStatus("Loading games");
            Assert.Equal("Loading games", Field<Label>(form, "subtitleLabel").Text);
            Assert.Contains(Root.Version, Field<Label>(form, "versionLabel").Text);
        }
    }

    [Theory]
    [InlineData("steam://rungameid/220", null, "steam://install/220", "steam://uninstall/220")]
    [InlineData("uplay://launch/635", null, "uplay://install/635", "uplay://uninstall/635")]
    [InlineData("com.epicgames.launcher://apps/Fortnite?action=launch&silent=true", null, "com.epicgames.launcher://apps/Fortnite?action=install", null)]
    [InlineData("C:\\Games\\Gog\\game.exe", "1207658924", "goggalaxy://openGameView/1207658924", "goggalaxy://openGameView/1207658924")]
    [InlineData("C:\\Games\\game.exe", null, null, null)]
    public void StoreLaunchLinksGiveTheStoreInstallAndUninstallLinks(string applicationPath, string gogAppId, string install, string uninstall)
    {
        Assert.Equal(install, StoreInstallLinks.GetInstallLink(applicationPath, gogAppId));
        Assert.Equal(uninstall, StoreInstallLinks.GetUninstallLink(applicationPath, gogAppId));
    }
}

public class ErrorsKeepFormTests
{
    [Fact]
    public void TheFormListsTheNonEmptyErrorsBetweenTitleAndQuestion()
    {
        using var form = new ErrorsKeepForm("Some games failed", "Keep the others?", new[] { "first error", "", null, "second error" });

        var listBox = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ListBox>(form.Controls));
        Assert.Equal(new object[] { "first error", "second error" }, System.Linq.Enumerable.Cast<object>(listBox.Items));
        var texts = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.OfType<Label>(form.Controls), l => l.Text));
        Assert.Contains("Some games failed", texts);
        Assert.Contains("Keep the others?", texts);
        Assert.Equal(DialogResult.Cancel, ((Button) form.CancelButton).DialogResult);
        Assert.True(listBox.Bottom <= ((Control) form.AcceptButton).Top);
    }
}
