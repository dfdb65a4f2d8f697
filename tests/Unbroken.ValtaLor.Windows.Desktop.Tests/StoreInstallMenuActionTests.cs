using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class StoreInstallMenuActionTests
    {
        [Fact]
        public void StoreVersionsOfferInstallOrUninstallByTheirStoreLinksAndInstalledState()
        {
            var steamInstalled = new AdditionalApplication { ApplicationPath = "steam://rungameid/220", Installed = true };
            var epicMissing = new AdditionalApplication { ApplicationPath = "com.epicgames.launcher://apps/Fortnite?action=launch" };
            var plainFile = new AdditionalApplication { ApplicationPath = @"Games\Doom.exe" };

            Assert.True(UninstallAppMenuAction.IsUninstallable(steamInstalled));
            Assert.False(InstallAppMenuAction.IsInstallable(steamInstalled));
            Assert.True(InstallAppMenuAction.IsInstallable(epicMissing));
            Assert.Equal("com.epicgames.launcher://apps/Fortnite?action=install", StoreInstallLinks.GetInstallLink(epicMissing.ApplicationPath));
            Assert.False(InstallAppMenuAction.IsInstallable(plainFile));
            Assert.True(UninstallGameMenuAction.CanUninstall(new Game { ApplicationPath = "steam://rungameid/220", Installed = true }, out _));
            Assert.Equal("steam://uninstall/220", StoreInstallLinks.GetUninstallLink("steam://rungameid/220"));
        }
    }
}
