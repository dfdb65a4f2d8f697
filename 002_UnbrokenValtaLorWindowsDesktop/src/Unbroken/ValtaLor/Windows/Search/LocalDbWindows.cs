namespace Unbroken.ValtaLor.Windows.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The Windows program's uses of the local games database: reading it again after an update, its emulators
    /// (&lt;Emulator&gt; and &lt;EmulatorPlatform&gt; records of Metadata/Metadata.xml) and the arcade playlists made from the library.
    /// </summary>
    public static partial class LocalDbWindows
    {
        private static readonly Regex CoreArgument = new Regex("-L\\s+(\"(?<core>[^\"]+)\"|(?<core>\\S+))", RegexOptions.IgnoreCase);

        /// <summary>Reads the downloaded database files again.</summary>
        public static void ForceMetadataRefresh()
        {
            LocalDb.ForcePopulate();
            LocalDbEmulator.Refresh();
        }

        /// <summary>The emulators that the database knows, with the platforms they run.</summary>
        public static List<LocalDbEmulator> GetEmulators() => LocalDbEmulator.GetAll();

        /// <summary>
        /// The RetroArch core of a command line (its -L argument) when <paramref name="getCore"/>, else the command line
        /// without it; with <paramref name="fileNameOnly"/> the core is given without folder and extension.
        /// </summary>
        public static string GetCommandLineOrCore(bool getCore, string commandLine, bool fileNameOnly)
        {
            if (string.IsNullOrWhiteSpace(commandLine))
                return getCore ? null : commandLine;

            var match = CoreArgument.Match(commandLine);
            if (!getCore)
                return match.Success ? commandLine.Remove(match.Index, match.Length).Trim() : commandLine.Trim();

            if (!match.Success)
                return null;

            var core = match.Groups["core"].Value.Trim();
            return fileNameOnly ? Path.GetFileNameWithoutExtension(core.Replace('\\', '/').Split('/').Last()) : core;
        }

        /// <summary>Adds a playlist of the platform's games for each publisher that has none yet; returns how many were added.</summary>
        public static int CreateMissingMameArcadePublisherPlatformPlaylists(string platform) =>
            CreateMissingPlaylists(platform, g => SplitValues(g.Publisher), value => value + " " + platform);

        /// <summary>Adds a playlist of the platform's games for each number of players that has none yet; returns how many were added.</summary>
        public static int CreateMissingMameArcadePlayerPlaylists(string platform) =>
            CreateMissingPlaylists(platform, g => g.MaxPlayers > 0 ? new[] { g.MaxPlayers.Value.ToString() } : new string[0],
                value => platform + " - " + value + (value == "1" ? " Player" : " Players"));

        /// <summary>Adds a playlist of the platform's games for each genre that has none yet; returns how many were added.</summary>
        public static int CreateMissingMameArcadeGenrePlaylists(string platform) =>
            CreateMissingPlaylists(platform, g => g.Genres ?? new List<string>(), value => platform + " - " + value);

        private static int CreateMissingPlaylists(string platform, Func<GameBase, IEnumerable<string>> values, Func<string, string> playlistName)
        {
            if (string.IsNullOrWhiteSpace(platform))
                return 0;

            var groups = Root.DataManager.Games.Values
                .Where(g => string.Equals(g.Platform, platform, StringComparison.OrdinalIgnoreCase))
                .SelectMany(g => values(g).Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => new { Value = v.Trim(), Game = g }))
                .GroupBy(p => p.Value, StringComparer.OrdinalIgnoreCase);

            var existing = new HashSet<string>(Root.DataManager.Playlists.Values.Select(p => p.Name).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            var added = 0;
            foreach (var group in groups)
            {
                var name = playlistName(group.Key);
                if (!existing.Add(name))
                    continue;

                var playlist = new Playlist(name);
                foreach (var item in group)
                    playlist.AddGame(item.Game);

                if (Root.DataManager.AddPlaylist(playlist))
                    added++;
            }

            return added;
        }

        private static IEnumerable<string> SplitValues(string value) =>
            string.IsNullOrWhiteSpace(value) ? new string[0] : value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>An emulator of the local games database, with the platforms it runs and its AutoHotkey script.</summary>
    public class LocalDbEmulator
    {
        private static readonly object Sync = new object();
        private static List<LocalDbEmulator> _emulators;

        public string Name { get; set; }

        public string AutoHotkeyScript { get; set; }

        public List<LocalDbEmulatorPlatform> Platforms { get; } = new List<LocalDbEmulatorPlatform>();

        /// <summary>The database's AutoHotkey script of the emulator; null when it has none.</summary>
        public static string GetAutoHotkeyScript(string emulatorName) =>
            GetAll().FirstOrDefault(e => string.Equals(e.Name, emulatorName, StringComparison.OrdinalIgnoreCase))?.AutoHotkeyScript;

        internal static void Refresh()
        {
            lock (Sync)
                _emulators = null;
        }

        internal static List<LocalDbEmulator> GetAll()
        {
            lock (Sync)
            {
                if (_emulators != null)
                    return _emulators.ToList();

                var emulators = new List<LocalDbEmulator>();
                var path = LocalDb.DatabasePath;
                if (File.Exists(path))
                {
                    var root = XDocument.Load(path).Root;
                    foreach (var element in root.Elements("Emulator"))
                    {
                        var name = (string)element.Element("Name");
                        if (!string.IsNullOrWhiteSpace(name))
                            emulators.Add(new LocalDbEmulator { Name = name, AutoHotkeyScript = (string)element.Element("AutoHotkeyScript") });
                    }

                    foreach (var element in root.Elements("EmulatorPlatform"))
                    {
                        var emulator = emulators.FirstOrDefault(e => string.Equals(e.Name, (string)element.Element("Emulator"), StringComparison.OrdinalIgnoreCase));
                        emulator?.Platforms.Add(new LocalDbEmulatorPlatform
                        {
                            Platform = (string)element.Element("Platform"),
                            CommandLine = (string)element.Element("CommandLine")
                        });
                    }
                }

                _emulators = emulators;
                return _emulators.ToList();
            }
        }
    }

    /// <summary>A platform that an emulator of the local games database runs, with the command line for it.</summary>
    public class LocalDbEmulatorPlatform
    {
        public string Platform { get; set; }

        public string CommandLine { get; set; }
    }
}
