namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// A game field that the sidebar's filters and the auto-populated playlists' filters (<see cref="PlaylistFilter.FieldKey"/>) look at.
    /// </summary>
    public sealed class Field
    {
        public Field(string key, string label, Func<GameBase, object> getValueFunction)
        {
            Key = key;
            Label = label;
            GetValueFunction = getValueFunction;
        }

        public string Key { get; }

        public string Label { get; }

        /// <summary>The field's value for a game: a string, a string[] (several values), a bool, a number, a date, or null when empty.</summary>
        public Func<GameBase, object> GetValueFunction { get; }

        public override string ToString() => Label;
    }

    /// <summary>The fields a playlist filter or a sidebar filter can name.</summary>
    public static class Fields
    {
        [Flags]
        public enum GameSaveFlag
        {
            None = 0,
            SavedGame = 1,
            SaveState = 2,
            CloudSavedGame = 4,
            CloudSaveState = 8,
        }

        public const string CustomFieldPrefix = "CUSTOM_";

        public static readonly Field AnyAchievement = new Field("AnyAchievement", Strings.LabelAchievements, g => HasAchievements(g) ? (object)true : null);
        public static readonly Field Complete = new Field("Complete", Strings.FieldComplete, g => g.Completed);
        public static readonly Field ControllerSupport = new Field("ControllerSupport", Strings.LabelControllerSupport, GetControllers);
        public static readonly Field DateAdded = new Field("DateAdded", FilterTypes.DateAdded, g => g.DateAdded);
        public static readonly Field DateModified = new Field("DateModified", FilterTypes.DateModified, g => g.DateModified);
        public static readonly Field Developer = new Field("Developer", Strings.FieldDeveloper, g => g.Developers);
        public static readonly Field Favorite = new Field("Favorite", Strings.FieldFavorite, g => g.Favorite);
        public static readonly Field GameSaves = new Field("GameSaves", Strings.FieldGameSaves, g => GetGameSavesValue(g));
        public static readonly Field Genre = new Field("Genre", Strings.FieldGenre, g => g.Genres?.ToArray());
        public static readonly Field HighScoreSupport = new Field("HighScoreSupport", Strings.FieldMameHighScoreSupported, g => g.HasMameHighScoreSupport);
        public static readonly Field Installed = new Field("Installed", Strings.FieldInstalled, g => g.Installed);
        public static readonly Field MaxPlayers = new Field("MaxPlayers", Strings.FieldMaxPlayers, g => g.MaxPlayers);
        public static readonly Field Platform = new Field("Platform", Strings.FieldPlatform, g => g.Platform);
        // the playlists that list the game (a filter naming an auto-populated playlist stands for that playlist's filters)
        public static readonly Field Playlist = new Field("Playlist", FilterTypes.Playlists,
            g => Root.DataManager?.Playlists.Values.Where(p => p.Games.Any(x => x.GameId == g.Id)).Select(p => p.Name).ToArray());
        public static readonly Field PlayMode = new Field("PlayMode", Strings.FieldPlayMode, g => g.PlayModes);
        public static readonly Field Portable = new Field("Portable", FilterTypes.Portable, g => g.Portable);
        public static readonly Field Publisher = new Field("Publisher", FilterTypes.Publisher, g => g.Publishers);
        public static readonly Field Rating = new Field("Rating", Strings.FieldRating, g => g.Rating);
        public static readonly Field Region = new Field("Region", Strings.FieldRegion, g => g.Region?.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToArray());
        public static readonly Field ReleaseDate = new Field("ReleaseDate", Strings.FieldReleaseDate, g => g.ReleaseDate);
        public static readonly Field ReleaseType = new Field("ReleaseType", FilterTypes.ReleaseType, g => g.ReleaseType);
        public static readonly Field SearchTerm = new Field("SearchTerm", "Search", g => null);
        public static readonly Field Series = new Field("Series", Strings.FieldSeries, g => g.SeriesValues);
        public static readonly Field Source = new Field("Source", FilterTypes.Source, g => g.Source);
        public static readonly Field StarRating = new Field("StarRating", FilterTypes.StarRating, g => g.CommunityOrLocalStarRating > 0.01f ? (object)g.CommunityOrLocalStarRating : null);
        public static readonly Field Status = new Field("Status", Strings.FieldStatus, g => g.Status);
        public static readonly Field Storefront = new Field("Storefront", Strings.FieldStorefront, g => GetStorefronts(g));
        public static readonly Field ValtaLorId = new Field("ValtaLorId", FilterTypes.ValtaLorId, g => g.ValtaLorDbId);
        public static readonly Field Version = new Field("Version", Strings.FieldVersion, g => g.Version);

        public static readonly Field[] All =
        {
            AnyAchievement, Complete, ControllerSupport, DateAdded, DateModified, Developer, Favorite, GameSaves, Genre, HighScoreSupport,
            Installed, MaxPlayers, Platform, Playlist, PlayMode, Portable, Publisher, Rating, Region, ReleaseDate, ReleaseType, SearchTerm,
            Series, Source, StarRating, Status, Storefront, ValtaLorId, Version,
        };

        /// <summary>The field of a key; custom fields ("CUSTOM_name") get a field that reads the game's custom field of that name.</summary>
        public static Field GetField(string key)
        {
            var field = All.FirstOrDefault(f => f.Key == key);
            if (field == null && key != null && key.StartsWith(CustomFieldPrefix, StringComparison.Ordinal))
            {
                var name = key.Substring(CustomFieldPrefix.Length);
                field = new Field(key, name, g => g.CustomFields?
                    .Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(c.Value))
                    .SelectMany(c => c.Value.Split(';')).Select(v => v.Trim()).Where(v => v.Length > 0).ToArray());
            }

            return field;
        }

        /// <summary>
        /// The game's saves as <see cref="GameSaveFlag"/> bits: files in Saves/&lt;platform&gt;/&lt;title&gt; (saved games) and in its States folder (save states).
        /// </summary>
        public static int GetGameSavesValue(GameBase game)
        {
            var flags = GameSaveFlag.None;
            if (game == null || string.IsNullOrEmpty(NamingHelper.RootFolder))
            {
                return (int)flags;
            }

            var folder = Path.Combine(NamingHelper.RootFolder, "Saves", NamingHelper.CoerceValidFileName(game.Platform ?? string.Empty),
                NamingHelper.CoerceValidFileName(game.Title ?? string.Empty));
            if (Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any())
            {
                flags |= GameSaveFlag.SavedGame;
            }

            var states = Path.Combine(folder, "States");
            if (Directory.Exists(states) && Directory.EnumerateFiles(states).Any())
            {
                flags |= GameSaveFlag.SaveState;
            }

            return (int)flags;
        }

        private static bool HasAchievements(GameBase game) =>
            game.HasSteamAchievements == true || game.HasGogAchievements == true || !string.IsNullOrEmpty(game.RetroAchievementsHash);

        private static object GetControllers(GameBase game)
        {
            var names = game.Controllers?
                .Where(s => s != null && s.SupportLevel != SupportLevel.NotSupported.Index && !string.IsNullOrWhiteSpace(s.ControllerId))
                .Select(s => Root.DataManager != null && Root.DataManager.GameControllers.TryGetValue(s.ControllerId, out var c) ? c : null)
                .Where(c => c != null)
                .Select(c => string.IsNullOrWhiteSpace(c.Category) ? c.Name?.Trim() : c.Category.Trim() + " / " + c.Name?.Trim())
                .ToArray();
            return names?.Length > 0 ? names : null;
        }

        private static string[] GetStorefronts(GameBase game)
        {
            string id = null;
            var stores = new[]
            {
                game.HasSteamAppId(out _, true) ? FieldComparisonTypes.IsSteam.Key : null,
                game.HasEpicGamesId(out _, true) ? FieldComparisonTypes.IsEpicGames.Key : null,
                game.HasUplayGameId(out _, true) ? FieldComparisonTypes.IsUplay.Key : null,
                game.HasOriginAppId(true) ? FieldComparisonTypes.IsOrigin.Key : null,
                game.HasAmazonGamesId(ref id, true) ? FieldComparisonTypes.IsAmazon.Key : null,
                game.HasStoreId(GameBase.XboxPrefix, out _, true) ? FieldComparisonTypes.IsXbox.Key : null,
                game.HasGogAppId(out _, true) ? FieldComparisonTypes.IsGog.Key : null,
            };
            return stores.Where(s => s != null).ToArray();
        }

        /// <summary>Whether a game passes a playlist filter: the filter's comparison applied to the value of its field.</summary>
        public static bool Matches(this PlaylistFilter filter, GameBase game)
        {
            var field = GetField(filter?.FieldKey);
            var comparison = FieldComparisonTypes.GetByKey(filter?.ComparisonTypeKey);
            if (game == null || field == null || comparison == null)
            {
                return false;
            }

            if (field == SearchTerm)
            {
                return DataManagerBase.SearchValueFound(filter.Value, game, Root.DataManager?.Settings?.UseOldSearchSyntax != true);
            }

            return comparison.Compare(field.GetValueFunction(game), filter.Value);
        }
    }
}
