using System;
using System.IO;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class ClientLaunchingTests
    {
        [Fact]
        public void StoreGamesStartThroughTheirClientOnlyWhenOptionsAskAndTheClientIsThere()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));
            Root.DataManager = new DataManager(root);
            var origin = new Game { Title = "Origin Game", ApplicationPath = @"C:\Games\game.exe", OriginAppId = "Origin.OFR.50.0001" };
            var gog = new Game { Title = "GOG Game", ApplicationPath = @"C:\GOG Games\game.exe", GogAppId = "1207658924" };

            // An owned EA game that is not installed has no path: only its client can start (and install) it
            var owned = new Game { Title = "Owned EA Game", OriginAppId = "Origin.OFR.50.0002" };
            string launched = null;
            EventHandler onLaunching = (s, e) => launched = ((Game)s).Title;
            Game.GameLaunching += onLaunching;

            Assert.Null(ClientLaunching.GetStartInfo(origin));
            Assert.Equal(Strings.ErrorPleaseEditGameAndChooseApplication, owned.Play(false, true, false, false, Root.DataManager));

            Root.DataManager.Settings.OriginLaunchWithClient = true;
            Root.DataManager.Settings.GogLaunchWithClient = true;
            var start = ClientLaunching.GetStartInfo(origin);
            Assert.Equal("origin2://game/launch?offerIds=Origin.OFR.50.0001&autoDownload=1", start.FileName);
            Assert.True(start.UseShellExecute);
            // Mono opens no origin2:// link; what counts is that the launch went to the client instead of asking for a path
            Assert.NotEqual(Strings.ErrorPleaseEditGameAndChooseApplication, owned.Play(false, true, false, false, Root.DataManager));
            Game.GameLaunching -= onLaunching;
            Assert.Equal("Owned EA Game", launched);
            // No GOG Galaxy here: the game starts as usual
            Assert.Null(ClientLaunching.GetStartInfo(gog));
        }
    }
}
