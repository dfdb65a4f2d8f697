namespace Unbroken.ValtaLor.Windows.Integrations.MAME
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// MAME high scores: a game keeps them when MAME's hiscore plugin knows its ROM set (a "rom:" line of plugins/hiscore/hiscore.dat
    /// beside one of the MAME emulators set up). AfterUpload is told when scores went to the leaderboards.
    /// </summary>
    public static class MameHighScores
    {
        public static Action AfterUpload { get; set; }

        /// <summary>
        /// After a game played with a MAME emulator, when Options upload high scores: the hiscore plugin's file of its ROM set
        /// (hiscore/&lt;rom&gt;.hi beside the emulator) goes to the leaderboards, and AfterUpload is told when it went.
        /// </summary>
        public static void OnGameExited(object sender, EventArgs e)
        {
            var settings = Root.DataManager?.Settings;
            if (!(sender is Unbroken.ValtaLor.Windows.Data.Game game) || settings?.UploadMameCommunityHighScores != true
                || !Root.DataManager.Emulators.TryGetValue(game.EmulatorId ?? string.Empty, out var emulator) || emulator.Title?.IndexOf("MAME", StringComparison.OrdinalIgnoreCase) < 0)
                return;
            var rom = Path.GetFileNameWithoutExtension(game.ApplicationPath ?? string.Empty);
            var file = Path.Combine(Path.GetDirectoryName(FileHelper.GetFullPath(emulator.ApplicationPath) ?? string.Empty) ?? string.Empty, "hiscore", rom + ".hi");
            if (File.Exists(file) && Unbroken.ValtaLor.Cloud.GamesDatabase.UploadMameHighScores(settings.CloudAuthenticationToken, settings.Id.ToString("D"), rom, File.ReadAllBytes(file)))
                AfterUpload?.Invoke();
        }

        public static bool CheckIfSupported(string romFile)
        {
            var rom = Path.GetFileNameWithoutExtension(romFile ?? string.Empty);
            if (string.IsNullOrWhiteSpace(rom) || Root.DataManager == null)
                return false;
            foreach (var emulator in Root.DataManager.Emulators.Values.Where(e => e.Title?.IndexOf("MAME", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                var path = FileHelper.GetFullPath(emulator.ApplicationPath);
                if (string.IsNullOrWhiteSpace(path))
                    continue;
                var dat = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, "plugins", "hiscore", "hiscore.dat");
                if (File.Exists(dat) && File.ReadLines(dat).Any(l => l.TrimEnd().EndsWith(":", StringComparison.Ordinal)
                    && l.TrimEnd().TrimEnd(':').Split(',').Any(r => string.Equals(r.Trim(), rom, StringComparison.OrdinalIgnoreCase))))
                    return true;
            }
            return false;
        }
    }
}
