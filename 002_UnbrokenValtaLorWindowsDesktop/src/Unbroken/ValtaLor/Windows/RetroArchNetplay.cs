namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// RetroArch netplay: hosting a game, joining a host by address, and joining or watching a session of the lobby. Each
    /// finds the library's game and RetroArch emulator and hands them, with RetroArch's netplay arguments, to the launch
    /// callback; or it hands the error to show to the error callback. The lobby's list of sessions comes from the lobby
    /// server (stubs/002).
    /// </summary>
    public static partial class RetroArchNetplay
    {
        public const int DefaultPort = 55435;

        /// <summary>Starts the game in RetroArch as the netplay host.</summary>
        public static void Host(string nickname, Game game, Emulator emulator, Action<Game, Emulator, string> launch, Action<string> error)
        {
            emulator ??= FindRetroArch(game);
            if (game == null)
                error?.Invoke(Strings.ErrorSelectGameToJoin);
            else if (emulator == null)
                error?.Invoke(Strings.ErrorRetroArchNetplayNoRetroArch);
            else
                launch?.Invoke(game, emulator, "--host " + NickArgument(nickname));
        }

        /// <summary>Starts the game in RetroArch as a client of the host at the address ("host" or "host:port").</summary>
        public static void JoinManual(string nickname, string hostAddress, Game game, Emulator emulator, Action<Game, Emulator, string> launch, Action<string> error)
        {
            emulator ??= FindRetroArch(game);
            if (game == null)
                error?.Invoke(Strings.ErrorSelectGameToJoin);
            else if (emulator == null)
                error?.Invoke(Strings.ErrorRetroArchNetplayNoRetroArch);
            else
            {
                var host = hostAddress.Trim();
                var port = DefaultPort;
                var colon = host.LastIndexOf(':');
                if (colon > 0 && int.TryParse(host.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out var p))
                {
                    port = p;
                    host = host.Substring(0, colon);
                }

                launch?.Invoke(game, emulator, ConnectArguments(host, port, nickname, false));
            }
        }

        /// <summary>
        /// Joins (or, with <paramref name="spectate"/>, watches) a lobby session: the library's game whose ROM file has the
        /// session's content name (else the same title), in RetroArch, through the relay server when the host uses one.
        /// </summary>
        public static void JoinOrSpectateLobbyGame(string nickname, RetroArchNetplayLobbyGameFields lobbyGame, bool spectate,
            Action<Game, AdditionalApplication, Emulator, string> launch, Action<string> error)
        {
            var game = FindGame(lobbyGame.game_name);
            var emulator = FindRetroArch(game);
            if (game == null)
                error?.Invoke(string.Format(CultureInfo.CurrentCulture, Strings.ErrorRetroArchNetplayGameNotInLibrary, lobbyGame.game_name));
            else if (emulator == null)
                error?.Invoke(Strings.ErrorRetroArchNetplayNoRetroArch);
            else
            {
                var relayed = lobbyGame.host_method == HostMethodRelay && !string.IsNullOrWhiteSpace(lobbyGame.mitm_ip);
                launch?.Invoke(game, null, emulator, ConnectArguments(relayed ? lobbyGame.mitm_ip : lobbyGame.ip,
                    relayed ? lobbyGame.mitm_port : lobbyGame.port, nickname, spectate));
            }
        }

        // host_method of a session that is reached through the lobby's relay server
        private const int HostMethodRelay = 3;

        private static string ConnectArguments(string host, int port, string nickname, bool spectate) =>
            "--connect " + host + " --port " + (port > 0 ? port : DefaultPort).ToString(CultureInfo.InvariantCulture) + " " + NickArgument(nickname)
            + (spectate ? " --spectate" : string.Empty);

        private static string NickArgument(string nickname) => "--nick \"" + nickname?.Trim() + "\"";

        private static Game FindGame(string contentName)
        {
            if (string.IsNullOrWhiteSpace(contentName) || Root.DataManager == null)
                return null;

            var games = Root.DataManager.Games.Values.OfType<Game>().ToList();
            return games.FirstOrDefault(g => !string.IsNullOrWhiteSpace(g.ApplicationPath)
                       && string.Equals(Path.GetFileNameWithoutExtension(g.ApplicationPath), contentName, StringComparison.OrdinalIgnoreCase))
                ?? games.FirstOrDefault(g => string.Equals(g.Title, contentName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The game's own emulator when it is RetroArch, else the first RetroArch emulator that runs the game's platform, else any RetroArch.</summary>
        internal static Emulator FindRetroArch(Game game)
        {
            if (Root.DataManager == null)
                return null;

            var retroArchs = Root.DataManager.Emulators.Values.Where(IsRetroArch).ToList();
            return retroArchs.FirstOrDefault(e => e.Id == game?.EmulatorId)
                ?? retroArchs.FirstOrDefault(e => e.Platforms.Any(p => string.Equals(p.Platform, game?.Platform, StringComparison.OrdinalIgnoreCase)))
                ?? retroArchs.FirstOrDefault();
        }

        private static bool IsRetroArch(Emulator emulator) =>
            emulator.Title?.IndexOf("retroarch", StringComparison.OrdinalIgnoreCase) >= 0
            || emulator.ApplicationPath?.EndsWith("retroarch.exe", StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>A session of the netplay lobby, as the lobby server lists it.</summary>
    public class RetroArchNetplayLobbyGame
    {
        public RetroArchNetplayLobbyGameFields fields { get; set; }
    }

    /// <summary>What the lobby server tells of a session (its field names).</summary>
    public class RetroArchNetplayLobbyGameFields
    {
        public string username { get; set; }
        public string game_name { get; set; }
        public string core_name { get; set; }
        public string ip { get; set; }
        public int port { get; set; }
        public string mitm_ip { get; set; }
        public int mitm_port { get; set; }
        public int host_method { get; set; }
    }
}
