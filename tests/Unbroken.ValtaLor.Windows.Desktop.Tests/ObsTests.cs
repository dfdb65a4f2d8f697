using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class ObsTests
    {
        [Fact]
        public void RecordingsMadeWhileTheGameRanBecomeItsVideos()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));
            var recordings = Path.Combine(root, "Recordings");
            Directory.CreateDirectory(recordings);
            try
            {
                NamingHelper.RootFolder = root;
                Root.DataManager = new DataManager(root);
                Root.DataManager.Settings.AutoAddObsRecordings = true;
                Root.DataManager.Settings.ObsRecordingsFolder = recordings;
                var before = Path.Combine(recordings, "2024-01-01 10-00-00.mkv");
                File.WriteAllText(before, "earlier");
                File.SetLastWriteTime(before, DateTime.Now.AddHours(-1));
                var game = new Game { Title = "Doom", Platform = "Windows" };

                Obs.OnGameLaunching(game, EventArgs.Empty);
                File.WriteAllText(Path.Combine(recordings, "2024-01-01 11-00-00.mkv"), "played");
                Obs.OnGameExited(game, EventArgs.Empty);

                Assert.Equal("played", File.ReadAllText(Assert.Single(game.GetVideoFilePaths("Video Snap"))));
                Assert.Equal(new[] { before }, Directory.GetFiles(recordings));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
