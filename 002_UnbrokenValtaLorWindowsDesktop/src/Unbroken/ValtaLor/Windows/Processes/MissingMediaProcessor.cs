namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The pass behind "refresh missing media" and the "hide games missing ..." toggles: looks up, for each game of
    /// the library, which of its box front, screenshot, clear logo, background and video files are on disk, reporting
    /// progress and stopping when cancelled. A game checked once is skipped by later passes unless all games are
    /// asked for again (after media was added or removed outside the program).
    /// </summary>
    public class MissingMediaProcessor
    {
        private readonly HashSet<string> _checkedGameIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // the missing media kinds found per game id by the last checks ("Box - Front", "Video", ...)
        private readonly Dictionary<string, string[]> _missingMedia = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Checks the games (all of them when <paramref name="forceAll"/>, else the ones not checked yet), calling
        /// <paramref name="progress"/> with (done, total, game title) and stopping when <paramref name="cancelled"/>
        /// answers true. Returns how many games were checked.
        /// </summary>
        public int Process(bool forceAll, Action<int, int, string> progress = null, Func<bool> cancelled = null)
        {
            if (forceAll)
            {
                _checkedGameIds.Clear();
            }

            var games = Root.DataManager?.GetAllGames() ?? new List<Game>();
            var toCheck = games.FindAll(g => g.Id != null && !_checkedGameIds.Contains(g.Id));
            var done = 0;
            foreach (var game in toCheck)
            {
                if (cancelled?.Invoke() == true)
                {
                    break;
                }

                var missing = new List<string>();
                if (game.MissingBoxFrontImage) missing.Add("Box - Front");
                if (game.MissingScreenshotImage) missing.Add("Screenshot - Gameplay");
                if (game.MissingClearLogoImage) missing.Add("Clear Logo");
                if (game.MissingBackgroundImage) missing.Add("Fanart - Background");
                if (game.MissingVideo) missing.Add("Video");
                _missingMedia[game.Id] = missing.ToArray();
                _checkedGameIds.Add(game.Id);
                done++;
                progress?.Invoke(done, toCheck.Count, game.Title);
            }

            return done;
        }
    }
}
