namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// An additional application of a game, with its own launch settings and play statistics.
    /// </summary>
    public class AdditionalApplication : AdditionalApplicationBase
    {
        public AdditionalApplication()
        {
        }

        public AdditionalApplication(string gameId)
            : base(gameId)
        {
        }

        /// <summary>The Steam app id that the application path launches (steam://rungameid/&lt;id&gt;), if any.</summary>
        [XmlIgnore]
        public int? SteamAppId => int.TryParse(GameBase.GetStoreId(ApplicationPath, GameBase.SteamPrefix), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : (int?)null;

        /// <summary>
        /// An additional application that plays the game itself (another version of it): the game's application, emulator and
        /// statistics, with the given priority, region and version (the version names it: "Play &lt;version&gt; Version").
        /// </summary>
        public static AdditionalApplication GetFromGame(string gameId, Game game, int priority, string region, string version)
        {
            var label = new[] { region, version }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            return new AdditionalApplication(gameId)
            {
                Name = label.Length > 0 ? string.Format(CultureInfo.CurrentCulture, Strings.LabelPlayVersion, string.Join(" ", label)) : game?.Title,
                ApplicationPath = game?.ApplicationPath,
                CommandLine = game?.CommandLine,
                EmulatorId = game?.EmulatorId,
                UseEmulator = !string.IsNullOrEmpty(game?.EmulatorId),
                UseDosBox = game?.UseDosBox == true,
                Region = region,
                Version = version,
                Priority = priority,
                Developer = game?.Developer,
                Publisher = game?.Publisher,
                Status = game?.Status,
                GogAppId = game?.GogAppId,
                OriginAppId = game?.OriginAppId,
                Installed = game?.Installed,
                PlayCount = game?.PlayCount ?? 0,
                PlayTime = game?.PlayTime ?? 0,
                LastPlayed = game?.LastPlayedDate,
                ReleaseDate = game?.ReleaseDate,
            };
        }

        /// <summary>Whether the application is played from the game's menu: it has something to start and does not start by itself with the game.</summary>
        public bool GetIsLaunchableWithinValtaLor() => !string.IsNullOrWhiteSpace(ApplicationPath) && !AutoRunBefore && !AutoRunAfter;

        /// <summary>The place of the application in the game's menu: its disc number, else its priority.</summary>
        public int GetDefactoId() => Disc ?? Priority;

        /// <summary>The menu icon (a resource image name) for how the application starts.</summary>
        public string GetIconImage(Game game)
        {
            if (IsManual())
            {
                return "Files.png";
            }

            if (UseDosBox)
            {
                return "InstallDosGame.png";
            }

            if (UseEmulator && !string.IsNullOrEmpty(EmulatorId ?? game?.EmulatorId))
            {
                return "ManageEmulators.png";
            }

            return "Windows.png";
        }

        /// <summary>The game this application belongs to, from the library.</summary>
        public Game GetFromGame() =>
            Root.DataManager != null && GameId != null && Root.DataManager.Games.TryGetValue(GameId, out var game) ? game as Game : null;
    }
}
