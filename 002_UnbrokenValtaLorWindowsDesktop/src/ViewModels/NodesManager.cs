namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Builds the sidebar's values for a filter type from the library: the values the visible games have
    /// (with the All / None / Exists values), or the platform-category and playlist trees.
    /// </summary>
    public static class NodesManager
    {
        /// <summary>The "missing media" values and what each checks.</summary>
        public static readonly KeyValuePair<string, Func<Game, bool>>[] MissingMediaValues =
        {
            new KeyValuePair<string, Func<Game, bool>>("Arcade - Marquee", g => g.MissingMarqueeImage),
            new KeyValuePair<string, Func<Game, bool>>("Box - 3D", g => g.MissingBox3dImage),
            new KeyValuePair<string, Func<Game, bool>>("Box - Front", g => g.MissingBoxFrontImage),
            new KeyValuePair<string, Func<Game, bool>>("Cart - 3D", g => g.MissingCart3dImage),
            new KeyValuePair<string, Func<Game, bool>>("Cart - Front", g => g.MissingCartImage),
            new KeyValuePair<string, Func<Game, bool>>("Clear Logo", g => g.MissingClearLogoImage),
            new KeyValuePair<string, Func<Game, bool>>("Fanart - Background", g => g.MissingBackgroundImage),
            new KeyValuePair<string, Func<Game, bool>>("Manual", g => g.MissingManual),
            new KeyValuePair<string, Func<Game, bool>>("Music", g => g.MissingMusic),
            new KeyValuePair<string, Func<Game, bool>>("Screenshot - Gameplay", g => g.MissingScreenshotImage),
            new KeyValuePair<string, Func<Game, bool>>("Video", g => g.MissingVideo),
        };

        public static IEnumerable<NodeList.Node> GetFilterValues(string filterType, bool showHidden, bool showBroken, bool hideMissingVideos,
            bool hideMissingBoxFrontImage, bool hideMissingScreenshotImage, bool hideMissingClearLogoImage, bool hideMissingBackgroundImage) =>
            GetNodes(filterType, GetVisibleGames(showHidden, showBroken, hideMissingVideos, hideMissingBoxFrontImage, hideMissingScreenshotImage,
                hideMissingClearLogoImage, hideMissingBackgroundImage), false);

        public static IEnumerable<NodeList.Node> GetFilterValuesWithCounts(string filterType, bool showHidden, bool showBroken, bool hideMissingVideos,
            bool hideMissingBoxFrontImage, bool hideMissingScreenshotImage, bool hideMissingClearLogoImage, bool hideMissingBackgroundImage) =>
            GetNodes(filterType, GetVisibleGames(showHidden, showBroken, hideMissingVideos, hideMissingBoxFrontImage, hideMissingScreenshotImage,
                hideMissingClearLogoImage, hideMissingBackgroundImage), true);

        /// <summary>The games the main view shows with the View menu's choices.</summary>
        public static List<Game> GetVisibleGames(bool showHidden, bool showBroken, bool hideMissingVideos, bool hideMissingBoxFrontImage,
            bool hideMissingScreenshotImage, bool hideMissingClearLogoImage, bool hideMissingBackgroundImage) =>
            (Root.DataManager?.GetAllGames() ?? new List<Game>())
            .Where(g => (showHidden || !g.Hide) && (showBroken || !g.Broken)
                        && (!hideMissingVideos || !g.MissingVideo) && (!hideMissingBoxFrontImage || !g.MissingBoxFrontImage)
                        && (!hideMissingScreenshotImage || !g.MissingScreenshotImage) && (!hideMissingClearLogoImage || !g.MissingClearLogoImage)
                        && (!hideMissingBackgroundImage || !g.MissingBackgroundImage))
            .ToList();

        /// <summary>
        /// The sidebar values a game falls under for a filter type (empty when it has none, i.e. it is under the None value).
        /// Yes/No fields give Yes or No; dates give Today / Past Week / Past Month / Past Year; star ratings their star values.
        /// </summary>
        public static string[] GetGameValues(Game game, string filterType)
        {
            switch (filterType)
            {
                case FilterTypes.Complete: return YesNo(game.Completed);
                case FilterTypes.Favorite: return YesNo(game.Favorite);
                case FilterTypes.Installed: return YesNo(game.Installed);
                case FilterTypes.Portable: return YesNo(game.Portable);
                case FilterTypes.MameHighScoreSupport: return YesNo(game.HasMameHighScoreSupport);
                case FilterTypes.DateAdded: return Recent(game.DateAdded);
                case FilterTypes.DateModified: return Recent(game.DateModified);
                case FilterTypes.StarRating: return Stars(game.CommunityOrLocalStarRating);
                case FilterTypes.MissingMedia: return MissingMediaValues.Where(m => m.Value(game)).Select(m => m.Key).ToArray();
                case FilterTypes.Platform:
                case FilterTypes.PlatformCategory: return Texts(game.Platform);
                case FilterTypes.Developer: return Texts(game.Developers);
                case FilterTypes.Publisher: return Texts(game.Publishers);
                case FilterTypes.Genre: return Texts(game.Genres?.ToArray());
                case FilterTypes.PlayMode: return Texts(game.PlayModes);
                case FilterTypes.Series: return Texts(game.SeriesValues);
                case FilterTypes.Region: return Texts(game.Region?.Split(',', ';'));
                case FilterTypes.Rating: return Texts(game.Rating);
                case FilterTypes.ReleaseType: return Texts(game.ReleaseType);
                case FilterTypes.Source: return Texts(game.Source);
                case FilterTypes.Status: return Texts(game.Status);
                case FilterTypes.Version: return Texts(game.Version);
                case FilterTypes.ReleaseDate: return Texts(game.ReleaseDate?.Year.ToString(CultureInfo.InvariantCulture));
                case FilterTypes.MaxPlayers: return Texts(game.MaxPlayers?.ToString(CultureInfo.InvariantCulture));
                case FilterTypes.ValtaLorId: return Texts(game.ValtaLorDbId?.ToString(CultureInfo.InvariantCulture));
                default:
                    return Texts(game.CustomFields?
                        .Where(c => string.Equals(c.Name, filterType, StringComparison.OrdinalIgnoreCase) && c.Value != null)
                        .SelectMany(c => c.Value.Split(';')).ToArray());
            }
        }

        /// <summary>Whether a playlist holds the game: by its filters when it is auto-populated, else by its list of games.</summary>
        internal static bool IsInPlaylist(Game game, Playlist playlist) =>
            playlist.AutoPopulate
                ? playlist.Filters.Count > 0 && playlist.GetAllPlaylistFilters().All(f => f.Matches(game))
                : playlist.Games.Any(p => p.GameId == game.Id);

        private static IEnumerable<NodeList.Node> GetNodes(string filterType, List<Game> games, bool withCounts)
        {
            if (filterType == FilterTypes.PlatformCategory)
            {
                return GetCategoryTree(games, withCounts);
            }

            if (filterType == FilterTypes.Playlists)
            {
                return GetPlaylistTree(games, withCounts);
            }

            var settings = Root.DataManager?.Settings ?? new Settings();
            var counts = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
            var none = 0;
            foreach (var game in games)
            {
                var values = GetGameValues(game, filterType);
                if (values.Length == 0)
                {
                    none++;
                }

                foreach (var value in values.Distinct(StringComparer.CurrentCultureIgnoreCase))
                {
                    counts[value] = counts.TryGetValue(value, out var n) ? n + 1 : 1;
                }
            }

            if (filterType == FilterTypes.Platform)
            {
                foreach (var platform in Root.DataManager?.Platforms.Keys ?? Enumerable.Empty<string>())
                {
                    if (!counts.ContainsKey(platform))
                    {
                        counts[platform] = 0;
                    }
                }
            }

            var nodes = counts.Select(c => new NodeList.Node(filterType, c.Key) { Count = withCounts ? c.Value : (int?)null }).ToList();
            var isChoice = IsChoiceType(filterType);
            if (!settings.HideSidebarAll)
            {
                nodes.Add(new NodeList.Node(filterType, settings.SidebarAllText) { IsAll = true, Count = withCounts ? games.Count : (int?)null });
            }

            if (!isChoice && !settings.HideSidebarNone && none > 0)
            {
                nodes.Add(new NodeList.Node(filterType, settings.SidebarNoneText) { Count = withCounts ? none : (int?)null });
            }

            if (!isChoice && !settings.HideSidebarExists && games.Count - none > 0)
            {
                nodes.Add(new NodeList.Node(filterType, settings.SidebarExistsText) { Count = withCounts ? games.Count - none : (int?)null });
            }

            return nodes;
        }

        private static bool IsChoiceType(string filterType) =>
            filterType == FilterTypes.Complete || filterType == FilterTypes.Favorite || filterType == FilterTypes.Installed || filterType == FilterTypes.Portable
            || filterType == FilterTypes.MameHighScoreSupport || filterType == FilterTypes.DateAdded || filterType == FilterTypes.DateModified
            || filterType == FilterTypes.StarRating || filterType == FilterTypes.MissingMedia || filterType == FilterTypes.Platform;

        /// <summary>Platform categories with their platforms and playlists, nested as the Parents table says.</summary>
        private static IEnumerable<NodeList.Node> GetCategoryTree(List<Game> games, bool withCounts)
        {
            var data = Root.DataManager;
            if (data == null)
            {
                return new List<NodeList.Node>();
            }

            var perPlatform = games.GroupBy(g => g.Platform ?? string.Empty, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Count(), StringComparer.OrdinalIgnoreCase);
            NodeList.Node MakeCategory(string name, HashSet<string> seen)
            {
                var node = new NodeList.Node(FilterTypes.PlatformCategory, name);
                if (!seen.Add(name))
                {
                    return node;
                }

                var total = 0;
                foreach (var child in data.Parents.Values.Where(p => string.Equals(p.ParentPlatformCategoryName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    NodeList.Node childNode = null;
                    if (child.PlatformCategoryName != null)
                    {
                        childNode = MakeCategory(child.PlatformCategoryName, seen);
                    }
                    else if (child.PlatformName != null)
                    {
                        childNode = new NodeList.Node(FilterTypes.Platform, child.PlatformName, FilterTypes.Platform + ":" + child.PlatformName)
                        {
                            Count = perPlatform.TryGetValue(child.PlatformName, out var n) ? n : 0,
                        };
                    }
                    else if (child.PlaylistId != null && data.Playlists.TryGetValue(child.PlaylistId, out var playlist))
                    {
                        childNode = new NodeList.Node(FilterTypes.Playlists, playlist.Name, FilterTypes.Playlists + ":" + playlist.PlaylistId) { Count = games.Count(g => IsInPlaylist(g, playlist)) };
                    }

                    if (childNode != null)
                    {
                        // the category shows the games of its platforms, not those of the playlists placed under it
                        total += child.PlaylistId == null ? childNode.Count ?? 0 : 0;
                        node.Add(childNode);
                    }
                }

                node.Count = total;
                return node;
            }

            var roots = data.PlatformCategories.Keys
                .Where(c => !data.Parents.Values.Any(p => string.Equals(p.PlatformCategoryName, c, StringComparison.OrdinalIgnoreCase) && p.ParentPlatformCategoryName != null))
                .Select(c => MakeCategory(c, new HashSet<string>(StringComparer.OrdinalIgnoreCase)))
                .ToList();
            if (!withCounts)
            {
                ClearCounts(roots);
            }

            return roots;
        }

        /// <summary>Playlists, nested under their parent playlists.</summary>
        private static IEnumerable<NodeList.Node> GetPlaylistTree(List<Game> games, bool withCounts)
        {
            var data = Root.DataManager;
            if (data == null)
            {
                return new List<NodeList.Node>();
            }

            var nodes = data.Playlists.Values.ToDictionary(p => p.PlaylistId,
                p => new NodeList.Node(FilterTypes.Playlists, p.Name, FilterTypes.Playlists + ":" + p.PlaylistId) { Count = withCounts ? games.Count(g => IsInPlaylist(g, p)) : (int?)null });
            var roots = new List<NodeList.Node>();
            foreach (var pair in nodes)
            {
                var parentId = data.Parents.Values.FirstOrDefault(p => p.PlaylistId == pair.Key && p.ParentPlaylistId != null)?.ParentPlaylistId;
                if (parentId != null && parentId != pair.Key && nodes.TryGetValue(parentId, out var parent))
                {
                    parent.Add(pair.Value);
                }
                else
                {
                    roots.Add(pair.Value);
                }
            }

            return roots;
        }

        private static void ClearCounts(IEnumerable<NodeList.Node> nodes)
        {
            foreach (var node in nodes)
            {
                node.Count = null;
                ClearCounts(node.Nodes);
            }
        }

        private static string[] YesNo(bool value) => new[] { value ? Strings.ValueYes : Strings.ValueNo };

        private static string[] YesNo(bool? value) => value.HasValue ? YesNo(value.Value) : new string[0];

        private static string[] Recent(DateTime date)
        {
            var values = new List<string>();
            if (date.Date == DateTime.Today)
            {
                values.Add(Strings.ValueToday);
            }

            if (date >= DateTime.Now.AddDays(-7))
            {
                values.Add(Strings.ValuePastWeek);
            }

            if (date >= DateTime.Now.AddDays(-30))
            {
                values.Add(Strings.ValuePastMonth);
            }

            if (date >= DateTime.Now.AddYears(-1))
            {
                values.Add(Strings.ValuePastYear);
            }

            return values.ToArray();
        }

        private static string[] Stars(float rating)
        {
            if (rating <= 0.01f)
            {
                return new[] { Strings.ValueNotRated };
            }

            var exact = new[] { Strings.Value1Star, Strings.Value2Stars, Strings.Value3Stars, Strings.Value4Stars, Strings.Value5Stars };
            var plus = new[] { Strings.Value1StarPlus, Strings.Value2StarsPlus, Strings.Value3StarsPlus, Strings.Value4StarsPlus };
            var values = new List<string>();
            for (var stars = 1; stars <= 5; stars++)
            {
                if (rating > stars - 0.25f && rating < stars + 0.25f)
                {
                    values.Add(exact[stars - 1]);
                }

                if (stars <= 4 && rating > stars - 0.25f)
                {
                    values.Add(plus[stars - 1]);
                }
            }

            return values.ToArray();
        }

        private static string[] Texts(params string[] values) =>
            (values ?? new string[0]).Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => v.Trim()).Distinct(StringComparer.CurrentCultureIgnoreCase).ToArray();
    }
}
