namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Combining several games (versions of one game) into one game whose additional applications launch each
    /// version, and expanding such a game back into one game per version.
    /// </summary>
    public static class Combining
    {
        /// <summary>
        /// Keeps <paramref name="overviewGame"/> and makes each other game an additional application of it (with its
        /// additional applications); the other games leave the library.
        /// </summary>
        public static void Combine(List<Game> games, Game overviewGame)
        {
            if (games == null || overviewGame == null)
                return;

            var apps = overviewGame.AdditionalApplications;
            var priority = apps.Count == 0 ? 1 : apps.Max(a => a.Priority) + 1;

            void AddVersion(Game game)
            {
                if (string.IsNullOrWhiteSpace(game.ApplicationPath) ||
                    apps.Any(a => string.Equals(a.ApplicationPath, game.ApplicationPath, StringComparison.OrdinalIgnoreCase)))
                    return;

                apps.Add(new AdditionalApplication(overviewGame.Id)
                {
                    Name = GetVersionName(game),
                    ApplicationPath = game.ApplicationPath,
                    CommandLine = game.CommandLine,
                    EmulatorId = game.EmulatorId,
                    UseEmulator = !string.IsNullOrEmpty(game.EmulatorId),
                    Region = game.Region,
                    Version = game.Version,
                    Developer = game.Developer,
                    Publisher = game.Publisher,
                    Status = game.Status,
                    ReleaseDate = game.ReleaseDate,
                    PlayCount = game.PlayCount,
                    PlayTime = game.PlayTime,
                    LastPlayed = game.LastPlayedDate,
                    Priority = priority++
                });
            }

            AddVersion(overviewGame);
            foreach (var game in games.Where(g => g != null && g.Id != overviewGame.Id))
            {
                AddVersion(game);
                foreach (var app in game.AdditionalApplications.Where(a =>
                             !apps.Any(o => string.Equals(o.ApplicationPath, a.ApplicationPath, StringComparison.OrdinalIgnoreCase))))
                {
                    var copy = app.CopyFor(overviewGame.Id);
                    copy.Priority = priority++;
                    apps.Add(copy);
                }

                overviewGame.PlayCount += game.PlayCount;
                overviewGame.PlayTime += game.PlayTime;
                overviewGame.Favorite |= game.Favorite;
                Root.DataManager?.Games.TryRemove(game.Id, out _);
            }
        }

        /// <summary>
        /// Makes a game of each additional application (other than manuals and programs run before or after the game) that
        /// launches another file than its game;
        /// returns the number of games made.
        /// </summary>
        public static int Expand(IEnumerable<Game> games)
        {
            var count = 0;
            foreach (var game in games ?? Enumerable.Empty<Game>())
            {
                var versions = game.AdditionalApplications.Where(a =>
                    !string.IsNullOrWhiteSpace(a.ApplicationPath) && !a.IsManual() && !a.AutoRunBefore && !a.AutoRunAfter &&
                    !string.Equals(a.ApplicationPath, game.ApplicationPath, StringComparison.OrdinalIgnoreCase)).ToList();

                foreach (var app in versions)
                {
                    var newGame = new Game
                    {
                        Title = game.Title,
                        SortTitle = game.SortTitle,
                        Platform = game.Platform,
                        ApplicationPath = app.ApplicationPath,
                        CommandLine = app.CommandLine,
                        EmulatorId = string.IsNullOrEmpty(app.EmulatorId) ? game.EmulatorId : app.EmulatorId,
                        Region = app.Region,
                        Version = app.Version,
                        Developer = app.Developer ?? game.Developer,
                        Publisher = app.Publisher ?? game.Publisher,
                        Status = app.Status ?? game.Status,
                        ReleaseDate = app.ReleaseDate ?? game.ReleaseDate,
                        Genres = game.Genres.ToList(),
                        PlayMode = game.PlayMode,
                        Series = game.Series,
                        Rating = game.Rating,
                        Notes = game.Notes,
                        MaxPlayers = game.MaxPlayers,
                        PlayCount = app.PlayCount,
                        PlayTime = app.PlayTime,
                        DateAdded = DateTime.Now,
                        DateModified = DateTime.Now
                    };
                    game.AdditionalApplications.Remove(app);
                    Root.DataManager?.Games.TryAdd(newGame.Id, newGame);
                    count++;
                }

                game.AdditionalApplications.RemoveAll(a =>
                    string.Equals(a.ApplicationPath, game.ApplicationPath, StringComparison.OrdinalIgnoreCase) && !a.IsManual());
            }

            return count;
        }

        private static string GetVersionName(Game game)
        {
            var parts = new[] { game.Region, game.Version }.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
            return parts.Count > 0 ? "Play " + string.Join(" ", parts) + " Version" : "Play " + game.Title;
        }
    }
}
