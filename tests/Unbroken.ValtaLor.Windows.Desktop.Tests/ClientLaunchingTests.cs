using System;
using System.IO;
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

            Assert.Null(ClientLaunching.GetStartInfo(origin));

            Root.DataManager.Settings.OriginLaunchWithClient = true;
            Root.DataManager.Settings.GogLaunchWithClient = true;
            var start = ClientLaunching.GetStartInfo(origin);
            Assert.Equal("origin2://game/launch?offerIds=Origin.OFR.50.0001&autoDownload=1", start.FileName);
            Assert.True(start.UseShellExecute);
            // No GOG Galaxy here: the game starts as usual
            Assert.Null(ClientLaunching.GetStartInfo(gog));
        }
    }
}
