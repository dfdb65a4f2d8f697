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
