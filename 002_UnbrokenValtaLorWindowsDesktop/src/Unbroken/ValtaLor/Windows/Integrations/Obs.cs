namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Plugins.Data;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// OBS Studio (an outside program, Options' ObsExePath) with the games launched: started with a game when StartObsWithGames
    /// is on and it isn't running yet; when the game exits, the recordings that OBS wrote into ObsRecordingsFolder while it ran
    /// become the game's videos (Video Snap) when AutoAddObsRecordings is on.
    /// </summary>
    public static class Obs
    {
        private static readonly ConcurrentDictionary<string, DateTime> s_Launched = new ConcurrentDictionary<string, DateTime>();

        public static void OnGameLaunching(object sender, EventArgs e)
        {
            if (!(sender is Game game))
                return;
            s_Launched[game.Id] = DateTime.Now;
            var settings = Root.DataManager.Settings;
            var path = string.IsNullOrWhiteSpace(settings.ObsExePath) ? null : FileHelper.GetFullPath(settings.ObsExePath);
            if (!settings.StartObsWithGames || !File.Exists(path) || Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path)).Length > 0)
                return;
            try
            {
                Process.Start(new ProcessStartInfo(path, "--minimize-to-tray") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(path) });
            }
            catch (Win32Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
            }
        }

        public static void OnGameExited(object sender, EventArgs e)
        {
            var settings = Root.DataManager.Settings;
            if (!(sender is Game game) || !s_Launched.TryRemove(game.Id, out var launched) || !settings.AutoAddObsRecordings
                || string.IsNullOrWhiteSpace(settings.ObsRecordingsFolder) || !Directory.Exists(FileHelper.GetFullPath(settings.ObsRecordingsFolder)))
                return;
            var recordings = Directory.GetFiles(FileHelper.GetFullPath(settings.ObsRecordingsFolder))
                .Where(f => Game.VideoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) && File.GetLastWriteTime(f) >= launched)
                .OrderBy(File.GetLastWriteTime);
            var folder = game.GetVideosFolder(VideoTypes.VideoSnap);
            var name = NamingHelper.CoerceValidFileName(game.Title ?? string.Empty);
            foreach (var recording in recordings)
            {
                Directory.CreateDirectory(folder);
                var i = 1;
                while (Directory.GetFiles(folder, $"{name}-{i:00}.*").Length > 0)
                    i++;
                try
                {
                    File.Move(recording, Path.Combine(folder, $"{name}-{i:00}{Path.GetExtension(recording)}"));
                }
                catch (IOException ex)
                {
                    // still being written by OBS
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
        }
    }
}
