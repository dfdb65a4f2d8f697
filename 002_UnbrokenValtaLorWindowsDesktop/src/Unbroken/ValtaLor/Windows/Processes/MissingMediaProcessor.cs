namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Looks through the library's games for the media each one lacks (box front, screenshot, clear logo, background,
    /// video), so that games missing media can be hidden. Games already looked at are skipped unless all are asked for.
    /// </summary>
    public class MissingMediaProcessor
    {
        private readonly ConcurrentDictionary<string, string[]> _missing = new ConcurrentDictionary<string, string[]>();

        private static readonly KeyValuePair<string, Func<Game, bool>>[] Checks =
        {
            new KeyValuePair<string, Func<Game, bool>>("Box - Front", g => g.MissingBoxFrontImage),
            new KeyValuePair<string, Func<Game, bool>>("Screenshot - Gameplay", g => g.MissingScreenshotImage),
            new KeyValuePair<string, Func<Game, bool>>("Clear Logo", g => g.MissingClearLogoImage),
            new KeyValuePair<string, Func<Game, bool>>("Fanart - Background", g => g.MissingBackgroundImage),
            new KeyValuePair<string, Func<Game, bool>>("Video", g => g.MissingVideo),
        };

        /// <summary>The media that a checked game lacks; null for a game not looked at yet.</summary>
        public string[] GetMissingMedia(string gameId) => gameId != null && _missing.TryGetValue(gameId, out var missing) ? missing : null;

        /// <summary>
        /// Looks at the games (all of them with <paramref name="recheck"/>, else those not looked at yet), reporting
        /// (done, total, game title); stops when <paramref name="cancelled"/> says so. Answers the number of games looked at.
        /// </summary>
        public int Process(bool recheck, Action<int, int, string> progress, Func<bool> cancelled)
        {
            var games = Root.DataManager.Games.Values.OfType<Game>().Where(g => (recheck || !_missing.ContainsKey(g.Id))).ToList();
            var done = 0;
            foreach (var game in games)
            {
                if (cancelled?.Invoke() == true)
                    break;

                progress?.Invoke(done, games.Count, game.Title);
                _missing[game.Id] = Checks.Where(c => c.Value(game)).Select(c => c.Key).ToArray();
                done++;
            }

            return done;
        }
    }
}
