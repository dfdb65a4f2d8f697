using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    // Helpers of the decompiled half of SideBarViewModel: the item classes of the filter menu (SideBarViewModel.FilterMenu.cs), PlatformItem..SubGenreItem,
    // and the methods the other files call. The fields are those of SideBarViewModel.cs.
    public partial class SideBarViewModel
    {
        // the missing-media prompt is showing
        private bool missingMediaPromptShowing;

        private static readonly string[] PlaylistFilterTypes =
        {
            FilterTypes.Complete, FilterTypes.DateAdded, FilterTypes.DateModified, FilterTypes.Developer, FilterTypes.Favorite, FilterTypes.Genre,
            FilterTypes.Installed, FilterTypes.ValtaLorId, FilterTypes.MameHighScoreSupport, FilterTypes.MaxPlayers, FilterTypes.Platform,
            FilterTypes.PlayMode, FilterTypes.Portable, FilterTypes.Publisher, FilterTypes.Rating, FilterTypes.Region, FilterTypes.ReleaseDate,
            FilterTypes.ReleaseType, FilterTypes.Series, FilterTypes.Source, FilterTypes.StarRating, FilterTypes.Status, FilterTypes.Version,
        };

        /// <summary>
        /// The games of a sidebar value: visible with the View menu's choices, under the value, found by the search text,
        /// and passing every filter of the filter playlist; sorted by sort title.
        /// </summary>
        private IEnumerable<Game> GetFilteredGames(string filterType, string filterValue, string search, Playlist playlist, string uniqueId)
        {
            var main = App.MainViewModel;
            IEnumerable<Game> games = Root.DataManager.GetAllGames().Where(IsNotNull);
            if (main?.ShowHiddenGames != true) games = games.Where(IsNotHidden);
            if (main?.ShowBrokenGames != true) games = games.Where(IsNotBroken);
            if (main?.HideGamesMissingVideos == true) games = games.Where(HasVideo);
            if (main?.HideGamesMissingBoxFrontImage == true) games = games.Where(HasBoxFrontImage);
            if (main?.HideGamesMissingClearLogoImage == true) games = games.Where(HasClearLogoImage);
            if (main?.HideGamesMissingScreenshotImage == true) games = games.Where(HasScreenshotImage);
            if (main?.HideGamesMissingBackgroundImage == true) games = games.Where(HasBackgroundImage);

            games = games.Where(g => IsUnderValue(g, filterType, filterValue, uniqueId));
            if (!string.IsNullOrWhiteSpace(search))
            {
                games = games.Where(g => Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound(search, g, IsUsingAdvancedSearch));
            }

            if (playlist != null)
            {
                var filters = playlist.GetAllPlaylistFilters();
                games = games.Where(g => filters.All(f => f.Matches(g)));
            }

            return games.OrderBy(GetSortTitle, StringComparer.CurrentCultureIgnoreCase);
        }

        private bool IsUnderValue(Game game, string filterType, string value, string uniqueId)
        {
            var settings = Root.DataManager.Settings;
            if (string.IsNullOrEmpty(value) || value == settings.SidebarAllText)
            {
                return true;
            }

            switch (filterType)
            {
                case FilterTypes.Complete: return value == Strings.ValueYes ? IsCompleted(game) : IsNotCompleted(game);
                case FilterTypes.Favorite: return value == Strings.ValueYes ? IsFavorite(game) : IsNotFavorite(game);
                case FilterTypes.Portable: return value == Strings.ValueYes ? IsPortable(game) : IsNotPortable(game);
                case FilterTypes.MameHighScoreSupport: return value == Strings.ValueYes ? HasHighScoreSupport(game) : LacksHighScoreSupport(game);
                case FilterTypes.Installed: return value == Strings.ValueYes ? IsInstalled(game) : value == Strings.ValueNo ? IsNotInstalled(game) : IsInstalledUnknown(game);
                case FilterTypes.DateAdded:
                    return value == Strings.ValueToday ? AddedToday(game) : value == Strings.ValuePastWeek ? AddedPastWeek(game)
                        : value == Strings.ValuePastMonth ? AddedPastMonth(game) : AddedPastYear(game);
                case FilterTypes.DateModified:
                    return value == Strings.ValueToday ? ModifiedToday(game) : value == Strings.ValuePastWeek ? ModifiedPastWeek(game)
                        : value == Strings.ValuePastMonth ? ModifiedPastMonth(game) : ModifiedPastYear(game);
                case FilterTypes.StarRating:
                    var stars = new Dictionary<string, Func<Game, bool>>
                    {
                        [Strings.ValueNotRated] = IsNotRated, [Strings.Value1Star] = IsRated1Star, [Strings.Value2Stars] = IsRated2Stars,
                        [Strings.Value3Stars] = IsRated3Stars, [Strings.Value4Stars] = IsRated4Stars, [Strings.Value5Stars] = IsRated5Stars,
                        [Strings.Value1StarPlus] = IsRated1StarPlus, [Strings.Value2StarsPlus] = IsRated2StarsPlus, [Strings.Value3StarsPlus] = IsRated3StarsPlus,
                        [Strings.Value4StarsPlus] = IsRated4StarsPlus,
                    };
                    return stars.TryGetValue(value, out var starCheck) && starCheck(game);
                case FilterTypes.MissingMedia:
                    var missing = new Dictionary<string, Func<Game, bool>>
                    {
                        ["Fanart - Background"] = IsMissingBackgroundImage, ["Box - Front"] = IsMissingBoxFrontImage, ["Box - 3D"] = IsMissingBox3dImage,
                        ["Cart - Front"] = IsMissingCartImage, ["Cart - 3D"] = IsMissingCart3dImage, ["Clear Logo"] = IsMissingClearLogoImage,
                        ["Screenshot - Gameplay"] = IsMissingScreenshotImage, ["Manual"] = IsMissingManual, ["Video"] = IsMissingVideo,
                        ["Arcade - Marquee"] = IsMissingMarqueeImage, ["Music"] = IsMissingMusic,
                    };
                    return missing.TryGetValue(value, out var missingCheck) && missingCheck(game);
                case FilterTypes.MaxPlayers when value == settings.SidebarNoneText: return LacksMaxPlayers(game);
                case FilterTypes.MaxPlayers when value == settings.SidebarExistsText: return HasMaxPlayers(game);
                case FilterTypes.Playlists:
                    var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => FilterTypes.Playlists + ":" + p.PlaylistId == uniqueId)
                                   ?? Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == value);
                    return playlist != null && NodesManager.IsInPlaylist(game, playlist);
                case FilterTypes.PlatformCategory:
                    if (uniqueId != null && uniqueId.StartsWith(FilterTypes.Playlists + ":", StringComparison.Ordinal))
                    {
                        var inCategory = Root.DataManager.Playlists.Values.FirstOrDefault(p => FilterTypes.Playlists + ":" + p.PlaylistId == uniqueId);
                        return inCategory != null && NodesManager.IsInPlaylist(game, inCategory);
                    }

                    return GetCategoryPlatforms(value).Contains(game.Platform ?? string.Empty);
            }

            var values = NodesManager.GetGameValues(game, filterType);
            if (value == settings.SidebarNoneText)
            {
                return values.Length == 0;
            }

            if (value == settings.SidebarExistsText)
            {
                return values.Length > 0;
            }

            return values.Contains(value, StringComparer.CurrentCultureIgnoreCase);
        }

        // a platform, or the platforms under a category and its sub-categories
        private static HashSet<string> GetCategoryPlatforms(string name)
        {
            var platforms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var categories = new Queue<string>(new[] { name });
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (Root.DataManager.Platforms.ContainsKey(name))
            {
                platforms.Add(name);
            }

            while (categories.Count > 0)
            {
                var category = categories.Dequeue();
                if (!seen.Add(category))
                {
                    continue;
                }

                foreach (var parent in Root.DataManager.Parents.Values.Where(p => string.Equals(p.ParentPlatformCategoryName, category, StringComparison.OrdinalIgnoreCase)))
                {
                    if (parent.PlatformName != null)
                    {
                        platforms.Add(parent.PlatformName);
                    }
                    else if (parent.PlatformCategoryName != null)
                    {
                        categories.Enqueue(parent.PlatformCategoryName);
                    }
                }
            }

            return platforms;
        }

        /// <summary>The name of a playlist made from the selected sidebar value, or null when the value cannot be a playlist filter.</summary>
        private string GetFilterName()
        {
            if (selectedNode == null || !PlaylistFilterTypes.Contains(SelectedFilterType))
            {
                return null;
            }

            return SelectedFilterValue == Root.DataManager.Settings.SidebarAllText
                ? SelectedFilterType
                : string.Format(CultureInfo.CurrentCulture, Strings.LabelColonPair, SelectedFilterType, SelectedFilterValue);
        }

        // saves the playlist made from the filters and shows it
        private void ApplyPlaylistFilter(Playlist playlist) => SaveNewPlaylist(playlist, GetFilterName());

        private void IncludeSelectedInPlaylist(Playlist playlist) => SaveNewPlaylist(playlist, GetFilterName());

        private void SaveNewPlaylist(Playlist playlist, string name)
        {
            var baseName = string.IsNullOrWhiteSpace(name) ? Strings.LabelFilter : name;
            var unique = baseName;
            for (var i = 2; Root.DataManager.IsPlaylistNameUsed(unique, playlist); i++)
            {
                unique = baseName + " (" + i + ")";
            }

            playlist.Name = unique;
            playlist.NestedName = unique;
            foreach (var filter in playlist.Filters)
            {
                filter.PlaylistId = playlist.PlaylistId;
            }

            Root.DataManager.AddPlaylist(playlist);
            Root.DataManager.Save(false);
            ClearFilters();
            Repopulate(true, true);
        }

        // shows the games with the filters of this playlist applied (or none)
        private void SetFilterPlaylist(Playlist playlist)
        {
            filterPlaylist = playlist?.Filters.Count > 0 ? playlist : null;
            FiltersApplied = filterPlaylist != null;
            Threading.PriorityQueue(() => PopulateGames(true, false, null, filterPlaylist));
        }

        /// <summary>Adds the filter to the filter playlist, or takes it out when it is there; the opposite choice of a Yes/No field is dropped.</summary>
        private void ToggleFilter(string fieldKey, string comparisonKey, string value, params string[] exclusiveComparisons)
        {
            var playlist = new Playlist { AutoPopulate = true };
            var current = filterPlaylist?.Filters ?? new List<PlaylistFilter>();
            var existing = current.FirstOrDefault(f => f.FieldKey == fieldKey && f.ComparisonTypeKey == comparisonKey && f.Value == value);
            foreach (var filter in current.Where(f => f != existing && !(f.FieldKey == fieldKey && exclusiveComparisons.Contains(f.ComparisonTypeKey))))
            {
                playlist.Filters.Add(filter);
            }

            if (existing == null)
            {
                var filter = playlist.AddNewPlaylistFilter();
                filter.FieldKey = fieldKey;
                filter.ComparisonTypeKey = comparisonKey;
                filter.Value = value;
            }

            SetFilterPlaylist(playlist);
        }

        private void ToggleAchievementsFilter(MenuItem item, string fieldKey, bool supported) =>
            ToggleFilter(fieldKey, supported ? FieldComparisonTypes.AchievementsSupported.Key : FieldComparisonTypes.AchievementsNotSupported.Key, Strings.LabelUnused,
                FieldComparisonTypes.AchievementsSupported.Key, FieldComparisonTypes.AchievementsNotSupported.Key);

        private void ToggleYesNoFilter(MenuItem item, string fieldKey, bool value) =>
            ToggleFilter(fieldKey, value ? FieldComparisonTypes.IsTrue.Key : FieldComparisonTypes.IsFalse.Key, Strings.LabelUnused,
                FieldComparisonTypes.IsTrue.Key, FieldComparisonTypes.IsFalse.Key);

        private void ToggleValueFilter(string fieldKey, string value) => ToggleFilter(fieldKey, FieldComparisonTypes.EqualTo.Key, value);

        private static bool IsValueFilter(PlaylistFilter filter, string fieldKey, string value) =>
            filter.FieldKey == fieldKey && filter.ComparisonTypeKey == FieldComparisonTypes.EqualTo.Key && filter.Value == value;

        // clears the filters
        private void ClearFilters()
        {
            filterPlaylist = null;
            FiltersApplied = false;
            Threading.PriorityQueue(() => PopulateGames(true, false, null));
        }

        // saves the filters as a playlist
        private void SaveFiltersToPlaylist() => CreatePlaylistFromFilter();

        // the tree's scroll position, and restoring it
        private double GetTreeScrollOffset() => GetTreeScrollViewer()?.VerticalOffset ?? 0d;

        private void RestoreTreeScrollOffset(double offset)
        {
            var viewer = GetTreeScrollViewer();
            if (viewer != null)
            {
                Threading.Invoke(new ScrollRestore { viewer = viewer, _Offset = offset }.ScrollToOffset, DispatcherPriority.Input);
            }
        }

        private ScrollViewer GetTreeScrollViewer()
        {
            if (treeView == null || System.Windows.Media.VisualTreeHelper.GetChildrenCount(treeView) == 0)
            {
                return null;
            }

            var border = System.Windows.Media.VisualTreeHelper.GetChild(treeView, 0);
            return border != null && System.Windows.Media.VisualTreeHelper.GetChildrenCount(border) > 0
                ? System.Windows.Media.VisualTreeHelper.GetChild(border, 0) as ScrollViewer
                : null;
        }

        // selects the node in the tree view
        private void SelectTreeNode(NodeList.Node node)
        {
            if (node == null)
            {
                return;
            }

            node.Selected = true;
            SelectNode(node);
            if (treeView != null)
            {
                TreeViewHelper.GetTreeViewItem(treeView, node);
            }
        }

        // opens the sidebar menu
        private void OpenSideBarMenu(PlacementMode placement, UIElement target) =>
            Threading.Invoke(new SideBarMenuOpener { m_Placement = placement, _Target = target }.Open, DispatcherPriority.Input);

        private void ApplySelectedNode(NodeList.Node node, Guid guid, GameDetailsViewModel gameDetailsViewModel) =>
            new NodeSelection { m_SelectionInstance = guid, _SideBar = this, _GameDetails = gameDetailsViewModel, _Node = node }.Apply();

        private void OpenMenu(UIElement placementTarget, PlacementMode placement, Rect placementRectangle, bool cacheOnly)
        {
            filterMenuInstance = Guid.NewGuid();
            if (selectedNode == null)
            {
                return;
            }

            new FilterMenuRequest
            {
                _SideBar = this, menuInstance = filterMenuInstance, cacheOnly = cacheOnly, _Placement = placement,
                m_PlacementRectangle = placementRectangle, m_PlacementTarget = placementTarget,
            }.OpenFilterMenu();
        }

        private void SetList(bool requireSelectionRestore, string listType, bool forceNewModel)
        {
            if (listType != Root.DataManager.Settings.SideBarField)
            {
                Root.DataManager.Settings.SideBarField = listType;
            }

            var state = new ListLoad { restoreSelection = requireSelectionRestore, sideBar = this, m_ListType = listType, m_ForceNewModel = forceNewModel };
            Threading.Invoke(state.LoadNodes);
        }

        private void RunPopulateValues(string listType, string listValue)
        {
            SetList(false, listType, false);
            Threading.Invoke(() => SelectValue(listValue), DispatcherPriority.Input);
        }

        private void OpenAdvancedSearchHelp() => OpenAdvancedSearchDocs();

        private sealed partial class Lambdas
        {
            public static readonly Lambdas Instance = new Lambdas();
            public static Func<NodeList.Node, bool> HasChildNodesPredicate;

            // the lambda bodies of the same singleton that SideBarViewModel.Predicates.cs also holds as methods
            internal bool IsAchievementsYesFilter(PlaylistFilter f) => f.FieldKey == Fields.AnyAchievement.Key && f.ComparisonTypeKey == FieldComparisonTypes.AchievementsSupported.Key;
            internal bool IsAchievementsNoFilter(PlaylistFilter f) => f.FieldKey == Fields.AnyAchievement.Key && f.ComparisonTypeKey == FieldComparisonTypes.AchievementsNotSupported.Key;
            internal bool IsCompleteYesFilter(PlaylistFilter f) => f.FieldKey == Fields.Complete.Key && f.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
            internal bool IsCompleteNoFilter(PlaylistFilter f) => f.FieldKey == Fields.Complete.Key && f.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
            internal bool IsFavoriteYesFilter(PlaylistFilter f) => f.FieldKey == Fields.Favorite.Key && f.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
            internal bool IsFavoriteNoFilter(PlaylistFilter f) => f.FieldKey == Fields.Favorite.Key && f.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
            internal bool IsInstalledYesFilter(PlaylistFilter f) => f.FieldKey == Fields.Installed.Key && f.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
            internal int ControllerSeparatorIndex(string s) => s.IndexOf(" / ");
            internal int GenreSeparatorIndex(string s) => s.IndexOf('/');
            internal string ControllerSortKey(string s) => s;
            internal string ControllerItemSortKey(string s) => s;
            internal string GenreSortKey(string s) => s;
            internal string SubGenreSortKey(string s) => s;
            internal string ControllerGroupSortKey(KeyValuePair<string, HashSet<string>> g) => g.Key;
            internal string GenreGroupSortKey(KeyValuePair<string, HashSet<string>> g) => g.Key;
            internal bool HasComparisonType(KeyValuePair<string, object> p) => (p.Value as FieldComparisonType)?.Key != null;
            internal string GameSaveSortKey(KeyValuePair<string, object> s) => s.Key;
            internal bool HasChildNodes(NodeList.Node n) => n?.Nodes?.Count > 0;
        }

        // one value of a single-value field in the filter menu (platform, play mode, rating, region, series, status, max players)
        private abstract class ValueScope
        {
            protected abstract FilterMenu Menu { get; }
            protected abstract string FieldKey { get; }
            protected abstract string Value { get; }
            protected void Toggle() => Menu.m_Request._SideBar.ToggleValueFilter(FieldKey, Value);
            protected bool IsSet(PlaylistFilter filter) => IsValueFilter(filter, FieldKey, Value);
        }

        private sealed class PlatformItem : ValueScope
        {
            public FilterMenu menu;
            public string _Platform;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.Platform.Key;
            protected override string Value => _Platform;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class PlayModeItem : ValueScope
        {
            public FilterMenu menu;
            public string m_PlayMode;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.PlayMode.Key;
            protected override string Value => m_PlayMode;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class RatingItem : ValueScope
        {
            public FilterMenu menu;
            public string _Rating;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.Rating.Key;
            protected override string Value => _Rating;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class RegionItem : ValueScope
        {
            public FilterMenu menu;
            public string _Region;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.Region.Key;
            protected override string Value => _Region;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class SeriesItem : ValueScope
        {
            public FilterMenu menu;
            public string series;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.Series.Key;
            protected override string Value => series;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class StatusItem : ValueScope
        {
            public FilterMenu menu;
            public string _Status;
            protected override FilterMenu Menu => menu;
            protected override string FieldKey => Fields.Status.Key;
            protected override string Value => _Status;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        private sealed class MaxPlayersItem : ValueScope
        {
            public FilterMenu _Menu;
            public string maxPlayers;
            protected override FilterMenu Menu => _Menu;
            protected override string FieldKey => Fields.MaxPlayers.Key;
            protected override string Value => maxPlayers;
            internal void OnClick(object sender, RoutedEventArgs e) => Toggle();
            internal bool IsChecked(PlaylistFilter filter) => IsSet(filter);
        }

        // a store of the Storefront menu: the comparison itself names the store
        private sealed class StorefrontItem
        {
            public FilterMenu _Menu;
            public FieldComparisonType _Store;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _Menu.m_Request._SideBar.ToggleFilter(Fields.Storefront.Key, _Store.Key, Strings.LabelUnused);
            internal bool IsChecked(PlaylistFilter filter) => filter.FieldKey == Fields.Storefront.Key && filter.ComparisonTypeKey == _Store?.Key;
        }

        // a kind of game save of the Game Saves menu
        private sealed class GameSavesItem
        {
            public FilterMenu _Menu;
            public FieldComparisonType m_SaveKind;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _Menu.m_Request._SideBar.ToggleFilter(Fields.GameSaves.Key, m_SaveKind.Key, Strings.LabelUnused);
            internal bool IsChecked(PlaylistFilter filter) => filter.FieldKey == Fields.GameSaves.Key && filter.ComparisonTypeKey == m_SaveKind?.Key;
        }

        // a custom field (m_FieldKey is "CUSTOM_" + its name) and one of its values
        private sealed class CustomFieldMenu
        {
            public FilterMenu _Menu;
            public string m_FieldKey;
        }

        private sealed class CustomValueItem
        {
            public CustomFieldMenu customField;
            public string m_Value;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                customField._Menu.m_Request._SideBar.ToggleValueFilter(customField.m_FieldKey, m_Value);
            internal bool IsChecked(PlaylistFilter filter) => IsValueFilter(filter, customField.m_FieldKey, m_Value);
        }

        // a controller category (group) of the Controller Support menu, its menu item, and one controller of it ("category / name")
        private sealed class ControllerGroup
        {
            public FilterMenu _Menu;
            public KeyValuePair<string, HashSet<string>> _Group;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _Menu.m_Request._SideBar.ToggleValueFilter(Fields.ControllerSupport.Key, _Group.Key);
            internal bool IsChecked(PlaylistFilter filter) => IsValueFilter(filter, Fields.ControllerSupport.Key, _Group.Key);
            internal bool IsGroupOrItemChecked(PlaylistFilter filter) =>
                filter.FieldKey == Fields.ControllerSupport.Key && filter.Value != null
                && (filter.Value == _Group.Key || filter.Value.StartsWith(_Group.Key + " / ", StringComparison.Ordinal));
        }

        private sealed class ControllerGroupMenu
        {
            public ControllerGroup m_Group;
            public MenuItem menuItem;
            internal void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                if (ReferenceEquals(e.OriginalSource, menuItem) || ReferenceEquals((e.OriginalSource as FrameworkElement)?.TemplatedParent, menuItem))
                {
                    m_Group.OnClick(sender, e);
                }
            }
        }

        private sealed class ControllerItem
        {
            public ControllerGroupMenu _GroupMenu;
            public string _Controller;
            private string Value => _GroupMenu.m_Group._Group.Key + " / " + _Controller;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _GroupMenu.m_Group._Menu.m_Request._SideBar.ToggleValueFilter(Fields.ControllerSupport.Key, Value);
            internal bool IsChecked(PlaylistFilter filter) => IsValueFilter(filter, Fields.ControllerSupport.Key, Value);
        }

        // a genre group ("group/sub-genre") of the Genre menu, its menu item, and one sub-genre
        private sealed class GenreGroup
        {
            public FilterMenu _Menu;
            public KeyValuePair<string, HashSet<string>> _Group;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _Menu.m_Request._SideBar.ToggleValueFilter(Fields.Genre.Key, _Group.Key);
            internal bool IsChecked(PlaylistFilter filter) => IsValueFilter(filter, Fields.Genre.Key, _Group.Key);
            internal bool IsNoSubGenreChecked(PlaylistFilter filter) => IsValueFilter(filter, Fields.Genre.Key, _Group.Key);
            internal bool IsGroupOrItemChecked(PlaylistFilter filter) =>
                filter.FieldKey == Fields.Genre.Key && filter.Value != null && (filter.Value == _Group.Key || GetGroup(filter.Value) == _Group.Key);

            // the genre key of the menu's values that the group and sub-genre were cut from
            internal string GetGenre(string subGenre) =>
                _Menu._FilterValues.TryGetValue(Fields.Genre.Key, out var genres)
                    ? genres.Keys.FirstOrDefault(k => GetGroup(k) == _Group.Key && k.Substring(k.IndexOf('/') + 1).Trim() == subGenre) ?? _Group.Key + " / " + subGenre
                    : _Group.Key + " / " + subGenre;

            private static string GetGroup(string genre) => genre.IndexOf('/') is var i && i >= 0 ? genre.Substring(0, i).Trim() : null;
        }

        private sealed class GenreGroupMenu
        {
            public GenreGroup _Group;
            public MenuItem menuItem;
            internal void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                if (ReferenceEquals(e.OriginalSource, menuItem) || ReferenceEquals((e.OriginalSource as FrameworkElement)?.TemplatedParent, menuItem))
                {
                    _Group.OnClick(sender, e);
                }
            }

            internal void OnNoSubGenreClick(object sender, RoutedEventArgs e) => _Group.OnClick(sender, e);
        }

        private sealed class SubGenreItem
        {
            public GenreGroupMenu _GroupMenu;
            public string m_SubGenre;
            internal void OnClick(object sender, RoutedEventArgs e) =>
                _GroupMenu._Group._Menu.m_Request._SideBar.ToggleValueFilter(Fields.Genre.Key, _GroupMenu._Group.GetGenre(m_SubGenre));
            internal bool IsChecked(PlaylistFilter filter) => IsValueFilter(filter, Fields.Genre.Key, _GroupMenu._Group.GetGenre(m_SubGenre));
        }

        /// <summary>Puts the keyboard in the search box (Ctrl+F), its text selected.</summary>
        public void FocusSearch()
        {
            Threading.Invoke(() =>
            {
                var searchBox = View == null ? null : FindVisualChildren<TextBox>(View).FirstOrDefault();
                if (searchBox != null)
                {
                    searchBox.Focus();
                    Keyboard.Focus(searchBox);
                    searchBox.SelectAll();
                }
            }, DispatcherPriority.Input);
        }

        /// <summary>
        /// Fills the list again, the selection kept or not: saving (<paramref name="saveData"/>) or reloading
        /// (<paramref name="reloadGames"/>) the data first; forcing a new games view (<paramref name="force"/>, <paramref name="forceAll"/>,
        /// or the switch to the list view); counting the filters again when all is forced or the platforms' emulators changed.
        /// </summary>
        public void Repopulate(bool keepSelections = true, bool? reloadGames = null, bool? forceAll = null, bool? saveData = null, bool? listView = null, bool? force = null, bool? platformEmulatorMapsChanged = null)
        {
            if (saveData == true)
            {
                Root.DataManager.Save();
            }

            if (reloadGames == true)
            {
                Root.DataManager.ReloadIfNeeded();
            }

            if (forceAll == true || platformEmulatorMapsChanged == true)
            {
                filterCache = null;
            }

            Repopulate(keepSelections, true, null, forceAll == true || force == true || listView == true);
        }

        /// <summary>Drops the details of the selected list entry still being made: another details view is shown now.</summary>
        public void StopLoadingDetails()
        {
            selectionInstance = Guid.NewGuid();
        }

        /// <summary>
        /// Takes the parts of its view the side bar works with: the tree (an entry chosen there is shown; the Apps key or a right-click
        /// on an entry opens the entry menu) and the "..." button that places the filter menu.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is not FrameworkElement element)
            {
                return;
            }

            treeView = element.FindName("Nodes") as TreeView;
            menuButton = element.FindName("Menu") as Button;
            if (treeView != null)
            {
                treeView.SelectedItemChanged += (s, e) => OnSelectedItemChanged(e);
                treeView.KeyDown += OnTreeKeyDown;
                treeView.AddHandler(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnTreeMouseRightButtonUp), true);
            }

            sideBarLoaded = true;
        }

        // the entry menu waiting for its entry to become the selected one
        private System.ComponentModel.PropertyChangedEventHandler m_PendingEntryMenu;

        // a right-click selects the entry under the mouse and opens the entry menu there once the side bar has taken that entry
        private void OnTreeMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            while (source != null && source is not TreeViewItem)
            {
                source = source is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }

            if (source is not TreeViewItem item || item.DataContext is not NodeList.Node node)
            {
                return;
            }

            e.Handled = true;
            PropertyChanged -= m_PendingEntryMenu;
            m_PendingEntryMenu = null;
            if (ReferenceEquals(selectedNode, node))
            {
                OpenSideBarMenu(PlacementMode.MousePoint, item);
                return;
            }

            m_PendingEntryMenu = (s, args) =>
            {
                if (args.PropertyName != nameof(SelectedNode) || !ReferenceEquals(selectedNode, node))
                {
                    return;
                }

                PropertyChanged -= m_PendingEntryMenu;
                m_PendingEntryMenu = null;
                item.Dispatcher.BeginInvoke(new Action(() => OpenSideBarMenu(PlacementMode.MousePoint, item)), DispatcherPriority.Input);
            };
            PropertyChanged += m_PendingEntryMenu;
            item.IsSelected = true;
            item.Focus();
        }

        // the playlist dialog of the first commit's save-to-playlist flow (PlaylistDialogFlow, .6); no such dialog is in the first commit
        private interface IPlaylistEditor
        {
            Playlist Playlist { get; }
        }

        private sealed class PlaylistDialogOwner
        {
            public SideBarViewModel _SideBar;
        }

        private sealed partial class PlaylistDialogFlow
        {
            public IPlaylistEditor _Editor;
            public Func<string, Playlist> _GetPlaylistFunc;
            public PlaylistDialogOwner _Owner;
        }
    }
}
