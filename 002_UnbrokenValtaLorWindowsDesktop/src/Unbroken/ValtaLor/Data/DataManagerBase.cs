namespace Unbroken.ValtaLor.Data
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The library's games and platforms, keyed by game id and by platform name, and the change marks that tell
    /// which platform files must be written again.
    /// </summary>
    public class DataManagerBase
    {
        private static readonly ConcurrentDictionary<string, byte> ChangedPlatforms = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Set when platforms, categories or their tree changed and Data/Platforms.xml must be written.</summary>
        public static bool PlatformsChanged { get; set; }

        public ConcurrentDictionary<string, GameBase> Games { get; } = new ConcurrentDictionary<string, GameBase>();

        public ConcurrentDictionary<string, PlatformBase> Platforms { get; } = new ConcurrentDictionary<string, PlatformBase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Marks the game's platform file as changed (call after changing a game or moving it to another platform).</summary>
        public static void MarkGamePlatformChanged(GameBase game)
        {
            if (!string.IsNullOrEmpty(game?.Platform))
            {
                ChangedPlatforms[game.Platform] = 0;
            }
        }

        /// <summary>Takes the set of platforms marked as changed since the last call.</summary>
        protected static string[] TakeChangedPlatforms()
        {
            var names = ChangedPlatforms.Keys.ToArray();
            foreach (var name in names)
            {
                ChangedPlatforms.TryRemove(name, out _);
            }

            return names;
        }

        /// <summary>
        /// Whether a game matches a search. Plain search: the text is found in the title or an alternate name.
        /// Advanced search: every term (a word or "quoted phrase") must be found; a term written field:value looks
        /// only in that field (title, platform, developer, publisher, genre, series, region, status, source, notes, rating, year;
        /// favorite, completed and installed are Yes or No);
        /// a term starting with - must not be found.
        /// </summary>
        public static bool SearchValueFound(string searchText, GameBase game, bool advancedSyntax)
        {
            if (game == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(searchText))
            {
                return true;
            }

            if (!advancedSyntax)
            {
                return Contains(game.Title, searchText.Trim())
                       || game.AlternateNames?.Any(a => Contains(a.Name, searchText.Trim())) == true;
            }

            foreach (var rawTerm in SplitTerms(searchText))
            {
                var negate = rawTerm.Length > 1 && rawTerm[0] == '-';
                var term = negate ? rawTerm.Substring(1) : rawTerm;
                string field = null;
                var colon = term.IndexOf(':');
                if (colon > 0 && SearchFields.Contains(term.Substring(0, colon).ToLowerInvariant()))
                {
                    field = term.Substring(0, colon).ToLowerInvariant();
                    term = term.Substring(colon + 1).Trim('"');
                }

                var found = GetSearchValues(game, field).Any(v => Contains(v, term));
                if (found == negate)
                {
                    return false;
                }
            }

            return true;
        }

        // the fields a term written field:value looks in; any other word with a colon ("Wars:") is searched as it is
        private static readonly string[] SearchFields =
            { "title", "platform", "developer", "publisher", "genre", "series", "region", "status", "source", "notes", "rating", "year", "favorite", "completed", "installed" };

        private static bool Contains(string value, string term) =>
            !string.IsNullOrEmpty(value) && value.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) >= 0;

        private static IEnumerable<string> SplitTerms(string text)
        {
            var term = new StringBuilder();
            var quoted = false;
            foreach (var c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (term.Length > 0)
                    {
                        yield return term.ToString();
                        term.Clear();
                    }
                }
                else
                {
                    term.Append(c);
                }
            }

            if (term.Length > 0)
            {
                yield return term.ToString();
            }
        }

        private static string YesNo(bool value) => value ? Properties.Strings.ValueYes : Properties.Strings.ValueNo;

        private static IEnumerable<string> GetSearchValues(GameBase game, string field)
        {
            switch (field)
            {
                case "title": return new[] { game.Title, game.SortTitle }.Concat(game.AlternateNames?.Select(a => a.Name) ?? Enumerable.Empty<string>());
                case "platform": return new[] { game.Platform };
                case "developer": return new[] { game.Developer };
                case "publisher": return new[] { game.Publisher };
                case "genre": return game.Genres ?? new List<string>();
                case "series": return new[] { game.Series };
                case "region": return new[] { game.Region };
                case "status": return new[] { game.Status };
                case "source": return new[] { game.Source };
                case "notes": return new[] { game.Notes };
                case "rating": return new[] { game.Rating };
                case "year": return new[] { game.ReleaseDate?.Year.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                case "favorite": return new[] { YesNo(game.Favorite) };
                case "completed": return new[] { YesNo(game.Completed) };
                case "installed": return new[] { game.Installed is bool installed ? YesNo(installed) : null };
                default:
                    return new[] { game.Title, game.SortTitle, game.Platform, game.Developer, game.Publisher, game.Series, game.Region }
                        .Concat(game.Genres ?? new List<string>())
                        .Concat(game.AlternateNames?.Select(a => a.Name) ?? Enumerable.Empty<string>());
            }
        }
    }
}
