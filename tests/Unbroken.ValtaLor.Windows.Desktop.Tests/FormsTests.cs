using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Xunit;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests;

public class FormsTests
{
    [Fact]
    public void WithoutALicenceTheAboutLabelShowsTheFreeVersionAndLinksToPremium()
    {
        Root.Graphing = null;
        using var label = new LinkLabel();

        AboutForm.InitPremiumLinkLabel(label);

        Assert.StartsWith(Strings.LabelFreeVersion, label.Text);
        var link = (LinkLabel.Link) Assert.Single(label.Links);
        Assert.Equal(AboutForm.PremiumUrl, link.LinkData);
        Assert.Equal(Strings.LabelPremiumLink, label.Text.Substring(link.Start, link.Length));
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
