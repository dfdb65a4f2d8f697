/*
 * Collects the distinct values of every filterable field across the games shown in the side bar,
 * so the filter context menu can offer them as choices. FilterMenuRequest.OpenFilterMenu builds
 * this data, or reuses the side bar's filterCache. It seeds the data with the values of the
 * current filter playlist, then feeds each game to FilterMenu.AddGameValues and stores the result
 * back as the cache before queuing ShowFilterMenu. The request compares the side bar's
 * filterMenuInstance with its own menuInstance before and after building, so a newer request makes
 * an older one do nothing. The remaining request methods are menu-item handlers that forward to
 * the side bar's toggle, clear and save methods, and Lambdas supplies the predicates and sort keys
 * used for the menu's values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using CustomField = Unbroken.ValtaLor.Data.CustomField;
using GameBase = Unbroken.ValtaLor.Data.GameBase;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel
          : ViewModelBase
    {
        private sealed partial class Lambdas
        {
            /// <summary>
            /// True only for a filter on the Installed field that uses the IsFalse comparison; any
            /// other field or comparison gives false.
            /// </summary>
            internal bool IsInstalledNoFilter(PlaylistFilter filter)
            {
                return filter.FieldKey == Fields.Installed.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
            }

            /// <summary>
            /// Matches a high-score filter that uses IsTrue; filters on any other field return
            /// false before the comparison is checked.
            /// </summary>
            internal bool IsHighScoreYesFilter(PlaylistFilter filter)
            {
                if (filter.FieldKey != Fields.HighScoreSupport.Key)
                {
                    return false;
                }

                return filter.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
            }

            /// <summary>
            /// Mirror of IsHighScoreYesFilter: matches a high-score filter only when its comparison
            /// is IsFalse.
            /// </summary>
            internal bool IsHighScoreNoFilter(PlaylistFilter filter)
            {
                if (filter.FieldKey != Fields.HighScoreSupport.Key)
                {
                    return false;
                }

                return filter.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
            }

            /// <summary>
            /// Sorts max-player values by number instead of text, so "10" comes after "2". Keys
            /// that do not parse as int get int.MaxValue and sort last; for example "2", "10" and
            /// "x" give 2, 10 and int.MaxValue.
            /// </summary>
            internal int MaxPlayersSortKey(string key)
            {
                int number;
                if (int.TryParse(key, out number))
                {
                    return number;
                }

                return int.MaxValue;
            }

            /// <summary>
            /// Identity key: platform values are ordered by the string itself, as are the play
            /// mode, rating, region, series, status and custom value keys below.
            /// </summary>
            internal string PlatformSortKey(string s)
            {
                return s;
            }

            internal string PlayModeSortKey(string s)
            {
                return s;
            }

            internal string RatingSortKey(string s)
            {
                return s;
            }

            internal string RegionSortKey(string s)
            {
                return s;
            }

            internal string SeriesSortKey(string s)
            {
                return s;
            }

            internal string StatusSortKey(string s)
            {
                return s;
            }

            /// <summary>
            /// Orders storefront entries by their key, which AddGameValues sets to a
            /// comparison-type key; the stored object plays no part in the order.
            /// </summary>
            internal string StorefrontSortKey(KeyValuePair<string, object> s)
            {
                return s.Key;
            }

            /// <summary>
            /// Custom fields are recognised by the "CUSTOM_" prefix that AddGameValues puts in
            /// front of each custom field name when it builds the field key.
            /// </summary>
            internal bool IsCustomField(KeyValuePair<string, ConcurrentDictionary<string, object>> pair)
            {
                return pair.Key.StartsWith("CUSTOM_");
            }

            /// <summary>
            /// Sorts on the whole prefixed key; all custom keys share the same prefix, so the order
            /// follows the custom field names.
            /// </summary>
            internal string CustomFieldSortKey(KeyValuePair<string, ConcurrentDictionary<string, object>> pair)
            {
                return pair.Key;
            }

            internal string CustomValueSortKey(string s)
            {
                return s;
            }
        }

        /// <summary>
        /// Holds a scroll viewer and a vertical offset so that a later call can put the viewer back
        /// at that position; viewer must be set before ScrollToOffset runs, or the call throws.
        /// </summary>
        private sealed class ScrollRestore
        {
            public ScrollViewer viewer;
            public double _Offset;

            internal void ScrollToOffset()
            {
                this.viewer.ScrollToVerticalOffset(this._Offset);
            }
        }

        /// <summary>
        /// Opens the shared SideBarMenu.Instance, so every open overwrites the placement and target
        /// left by the previous one.
        /// </summary>
        private sealed class SideBarMenuOpener
        {
            public PlacementMode m_Placement;
            public UIElement _Target;

            internal void Open()
            {
                // The WaitCursor object is disposed when the using block ends, including when an
                // exception leaves it.
                using (new WaitCursor())
                {
                    ContextMenu contextMenu = SideBarMenu.Instance;

                    contextMenu.Placement = this.m_Placement;
                    contextMenu.PlacementTarget = this._Target;
                    // The menu opens only when it has items; an empty menu gets IsOpen set to
                    // false.
                    contextMenu.IsOpen = contextMenu.HasItems;
                }
            }
        }

        /// <summary>
        /// Carries everything one filter-menu opening needs: the owning side bar, the instance id
        /// it was issued with, whether it only warms the cache, placement data and the handlers
        /// used by the menu items.
        /// </summary>
        private sealed class FilterMenuRequest
        {
            public SideBarViewModel _SideBar;
            public Guid menuInstance;
            public bool cacheOnly;
            public PlacementMode _Placement;
            public Rect m_PlacementRectangle;
            public UIElement m_PlacementTarget;
            public RoutedEventHandler m_VisitorQueue;
            public RoutedEventHandler m_DispatcherQueue;
            public RoutedEventHandler _ExpressionQueue;
            public RoutedEventHandler _BroadcasterQueue;
            public RoutedEventHandler m_GetterQueue;
            public RoutedEventHandler _StateQueue;
            public RoutedEventHandler indexerQueue;
            public RoutedEventHandler m_StubQueue;
            public RoutedEventHandler m_MethodQueue;
            public RoutedEventHandler _InterpreterQueue;
            public Func<KeyValuePair<string, object>, bool> m_ModelQueue;
            public RoutedEventHandler m_TaskQueue;
            public RoutedEventHandler connectionQueue;

            /// <summary>
            /// Builds or reuses the field-to-values data and, unless cacheOnly is set, queues the
            /// menu display. A request whose menuInstance no longer equals the side bar's
            /// filterMenuInstance does nothing at all.
            /// </summary>
            internal void OpenFilterMenu()
            {
                using (new WaitCursor())
                {
                    FilterMenu filterContext = new FilterMenu();
                    filterContext.m_Request = this;

                    if (this._SideBar.filterMenuInstance == this.menuInstance)
                    {
                        // A cache left by an earlier build for the same instance is reused, so the
                        // games are not scanned again.
                        if (this._SideBar.filterCache != null)
                        {
                            filterContext._FilterValues = this._SideBar.filterCache ?? new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();
                        }
                        else
                        {
                            // Takes the games visible under the selected node with the current
                            // search text applied, so the menu only offers values that occur in
                            // what is on screen.
                            List<Game> gamesInCurrentDisplayMode = this._SideBar.GetFilteredGames(this._SideBar.selectedNode.FilterType, this._SideBar.selectedNode.BackendValue, this._SideBar.SearchText, null, this._SideBar.selectedNode.UniqueId).ToList();
                            // Records whether the cache is being built while a search is active.
                            this._SideBar.resetFilterCacheOnSearch = !String.IsNullOrWhiteSpace(this._SideBar.searchText);
                            filterContext._FilterValues = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

                            // Values of the filters already in the filter playlist are added
                            // first. A chosen value therefore stays in the menu even when no shown
                            // game has it, and a null filter value is stored as the empty string.
                            Playlist currentPlaylist = this._SideBar.filterPlaylist;
                            if (currentPlaylist != null)
                            {
                                foreach (PlaylistFilter filter in currentPlaylist.Filters)
                                {
                                    filterContext._FilterValues.GetOrAdd(filter.FieldKey, new ConcurrentDictionary<string, object>()).TryAdd(filter.Value ?? String.Empty, new object());
                                }
                            }

                            // Each game is passed to AddGameValues. Duplicates across games fall
                            // away because every field set is keyed by the value string.
                            Threading.ForEach(gamesInCurrentDisplayMode, filterContext.AddGameValues);
                            // The built data becomes the side bar's cache, so later requests with
                            // the same instance take the reuse branch above.
                            this._SideBar.filterCache = filterContext._FilterValues;
                        }

                        // The instance is checked again after the build because a newer request
                        // may have replaced this one in the meantime; cacheOnly requests stop here
                        // with only the cache filled.
                        if (!this.cacheOnly && this._SideBar.filterMenuInstance == this.menuInstance)
                        {
                            filterContext.m_Menu = null;
                            // m_Menu is cleared first, and ShowFilterMenu is queued at Input
                            // dispatcher priority instead of being called inline.
                            Threading.Invoke(new Action(filterContext.ShowFilterMenu), DispatcherPriority.Input);
                        }
                    }
                }
            }

            /// <summary>
            /// Achievements go through ToggleAchievementsFilter, while the other yes/no fields use
            /// ToggleYesNoFilter. In every handler the sender is cast with as, so it becomes null
            /// when the sender is not a MenuItem.
            /// </summary>
            internal void OnAchievementsYes(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleAchievementsFilter(sender as MenuItem, Fields.AnyAchievement.Key, true);
            }

            internal void OnAchievementsNo(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleAchievementsFilter(sender as MenuItem, Fields.AnyAchievement.Key, false);
            }

            /// <summary>
            /// Each Yes/No handler pair passes true for Yes and false for No, with the field key
            /// fixed per pair.
            /// </summary>
            internal void OnCompleteYes(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Complete.Key, true);
            }

            internal void OnCompleteNo(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Complete.Key, false);
            }

            internal void OnFavoriteYes(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Favorite.Key, true);
            }

            internal void OnFavoriteNo(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Favorite.Key, false);
            }

            internal void OnInstalledYes(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Installed.Key, true);
            }

            internal void OnInstalledNo(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.Installed.Key, false);
            }

            internal void OnHighScoreYes(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.HighScoreSupport.Key, true);
            }

            internal void OnHighScoreNo(object sender, RoutedEventArgs args)
            {
                this._SideBar.ToggleYesNoFilter(sender as MenuItem, Fields.HighScoreSupport.Key, false);
            }

            /// <summary>
            /// Predicate that keeps every value except the one equal to the side bar's
            /// SelectedFilterValue; this is a plain string comparison, so it is case-sensitive.
            /// </summary>
            internal bool IsNotSelectedValue(KeyValuePair<string, object> val)
            {
                return this._SideBar.SelectedFilterValue != val.Key;
            }

            internal void OnClearFilters(object sender, RoutedEventArgs args)
            {
                this._SideBar.ClearFilters();
            }

            internal void OnSaveFiltersToPlaylist(object sender, RoutedEventArgs args)
            {
                this._SideBar.SaveFiltersToPlaylist();
            }
        }

        private sealed partial class FilterMenu
        {
            /// <summary>
            /// Maps a field key to the set of distinct value strings seen for that field. Only the
            /// inner keys matter, except for storefront and game-save entries, which also store the
            /// comparison type object.
            /// </summary>
            public ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _FilterValues;
            public ContextMenu m_Menu;
            public SideBarViewModel.FilterMenuRequest m_Request;

            /// <summary>
            /// Adds one game's values to _FilterValues. Blank values are skipped, surrounding
            /// spaces are trimmed for some fields and not for others, and TryAdd ignores values
            /// already present. Most fields get a dictionary from GetOrAdd only once a non-blank
            /// value turns up, so a field no game fills has no entry. Achievements, installed,
            /// favorite and complete are added for every non-null game.
            /// </summary>
            internal void AddGameValues(Game game)
            {
                // storeId only receives the store lookups' out and ref results further down and is
                // not read afterwards.
                string storeId = null;
                GameBase gameBase = game;

                ConcurrentDictionary<string, object> achievementValues = this._FilterValues.GetOrAdd(Fields.AnyAchievement.Key, new ConcurrentDictionary<string, object>());
                // The stored key is inverted: "True" means the achievement getter returned null,
                // and "False" means it returned a value.
                bool hasNoAchievement = Fields.AnyAchievement.GetValueFunction(gameBase) == null;
                achievementValues.TryAdd(hasNoAchievement.ToString(), null);

                // Only controllers whose id is found in Root.DataManager.GameControllers and whose
                // support level index is not NotSupported are listed.
                if (game?.Controllers?.Count > 0)
                {
                    ConcurrentDictionary<string, object> controllerValues = null;
                    foreach (GameControllerSupport support in game.Controllers)
                    {
                        GameController controller;
                        if (!String.IsNullOrWhiteSpace(support?.ControllerId) && Root.DataManager.GameControllers.TryGetValue(support.ControllerId, out controller))
                        {
                            if (support.SupportLevel != SupportLevel.NotSupported.Index && controller != null)
                            {
                                if (controllerValues == null)
                                {
                                    controllerValues = this._FilterValues.GetOrAdd(Fields.ControllerSupport.Key, new ConcurrentDictionary<string, object>());
                                }

                                // The label is the trimmed name, or the trimmed category and name
                                // joined by " / "; for example category " Racing " and name "Wheel
                                // 1 " give "Racing / Wheel 1".
                                if (String.IsNullOrWhiteSpace(controller.Category))
                                {
                                    controllerValues.TryAdd(controller.Name.Trim(), null);
                                }
                                else
                                {
                                    controllerValues.TryAdd(controller.Category.Trim() + " / " + controller.Name.Trim(), null);
                                }
                            }
                        }
                    }
                }

                // Genres are stored as they are, without trimming, so " RPG" and "RPG" become two
                // separate entries.
                if (gameBase?.Genres?.Count > 0)
                {
                    ConcurrentDictionary<string, object> genreValues = null;
                    foreach (string genre in gameBase.Genres)
                    {
                        if (!String.IsNullOrWhiteSpace(genre))
                        {
                            if (genreValues == null)
                            {
                                genreValues = this._FilterValues.GetOrAdd(Fields.Genre.Key, new ConcurrentDictionary<string, object>());
                            }

                            genreValues.TryAdd(genre, new object());
                        }
                    }
                }

                // The player count is stored as its decimal string, which MaxPlayersSortKey later
                // turns back into a number for sorting.
                if (gameBase != null && gameBase.MaxPlayers.HasValue)
                {
                    ConcurrentDictionary<string, object> maxPlayersValues = this._FilterValues.GetOrAdd(Fields.MaxPlayers.Key, new ConcurrentDictionary<string, object>());
                    maxPlayersValues.TryAdd(gameBase.MaxPlayers.Value.ToString(), new object());
                }

                if (!String.IsNullOrWhiteSpace(gameBase?.Platform))
                {
                    this._FilterValues.GetOrAdd(Fields.Platform.Key, new ConcurrentDictionary<string, object>()).TryAdd(gameBase.Platform, new object());
                }

                if (gameBase?.PlayModes?.Length > 0)
                {
                    ConcurrentDictionary<string, object> playModeValues = null;
                    foreach (string playMode in gameBase.PlayModes)
                    {
                        if (!String.IsNullOrWhiteSpace(playMode))
                        {
                            if (playModeValues == null)
                            {
                                playModeValues = this._FilterValues.GetOrAdd(Fields.PlayMode.Key, new ConcurrentDictionary<string, object>());
                            }

                            playModeValues.TryAdd(playMode, new object());
                        }
                    }
                }

                if (!String.IsNullOrWhiteSpace(gameBase?.Rating))
                {
                    this._FilterValues.GetOrAdd(Fields.Rating.Key, new ConcurrentDictionary<string, object>()).TryAdd(gameBase.Rating, new object());
                }

                // If the region contains a comma it is split on commas alone; otherwise it is
                // split on semicolons if it has any; otherwise it is kept whole. Split parts are
                // trimmed but a whole value is not. For example "A;B, C" gives "A;B" and "C", and
                // "A; B" gives "A" and "B".
                if (!String.IsNullOrWhiteSpace(gameBase?.Region))
                {
                    if (gameBase.Region.Contains(','))
                    {
                        ConcurrentDictionary<string, object> regionValues = null;
                        foreach (string region in gameBase.Region.Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!String.IsNullOrWhiteSpace(region))
                            {
                                if (regionValues == null)
                                {
                                    regionValues = this._FilterValues.GetOrAdd(Fields.Region.Key, new ConcurrentDictionary<string, object>());
                                }

                                regionValues.TryAdd(region.Trim(), new object());
                            }
                        }
                    }
                    else if (!gameBase.Region.Contains(';'))
                    {
                        this._FilterValues.GetOrAdd(Fields.Region.Key, new ConcurrentDictionary<string, object>()).TryAdd(gameBase.Region, new object());
                    }
                    else
                    {
                        ConcurrentDictionary<string, object> regionValues = null;
                        foreach (string region in gameBase.Region.Split(';', StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!String.IsNullOrWhiteSpace(region))
                            {
                                if (regionValues == null)
                                {
                                    regionValues = this._FilterValues.GetOrAdd(Fields.Region.Key, new ConcurrentDictionary<string, object>());
                                }

                                regionValues.TryAdd(region.Trim(), new object());
                            }
                        }
                    }
                }

                // Each non-blank series value becomes its own entry, unmodified.
                if (gameBase?.SeriesValues?.Length > 0)
                {
                    ConcurrentDictionary<string, object> seriesValues = null;
                    foreach (string series in gameBase.SeriesValues)
                    {
                        if (!String.IsNullOrWhiteSpace(series))
                        {
                            if (seriesValues == null)
                            {
                                seriesValues = this._FilterValues.GetOrAdd(Fields.Series.Key, new ConcurrentDictionary<string, object>());
                            }

                            seriesValues.TryAdd(series, new object());
                        }
                    }
                }

                // Installed needs the Game type's own flag, so only game is null-checked here; the
                // key is "True" or "False".
                if (game != null)
                {
                    ConcurrentDictionary<string, object> installedValues = this._FilterValues.GetOrAdd(Fields.Installed.Key, new ConcurrentDictionary<string, object>());
                    installedValues.TryAdd(game.Installed.ToString(), null);
                }

                if (gameBase != null)
                {
                    ConcurrentDictionary<string, object> favoriteValues = this._FilterValues.GetOrAdd(Fields.Favorite.Key, new ConcurrentDictionary<string, object>());
                    favoriteValues.TryAdd(gameBase.Favorite.ToString(), null);
                }

                if (gameBase != null)
                {
                    ConcurrentDictionary<string, object> completedValues = this._FilterValues.GetOrAdd(Fields.Complete.Key, new ConcurrentDictionary<string, object>());
                    completedValues.TryAdd(gameBase.Completed.ToString(), null);
                }

                // Status is trimmed before it is stored, unlike platform and rating.
                if (!String.IsNullOrWhiteSpace(gameBase?.Status))
                {
                    this._FilterValues.GetOrAdd(Fields.Status.Key, new ConcurrentDictionary<string, object>()).TryAdd(gameBase.Status.Trim(), null);
                }

                // High-score values are gathered only from games that report as MAME games, so the
                // field has no entry when none of them are shown.
                if (game?.GetIsMameGame() == true)
                {
                    ConcurrentDictionary<string, object> highScoreValues = this._FilterValues.GetOrAdd(Fields.HighScoreSupport.Key, new ConcurrentDictionary<string, object>());
                    highScoreValues.TryAdd(game.HasMameHighScoreSupport.ToString(), null);
                }

                // Each custom field value is split on ';' and every non-blank part is trimmed. For
                // example name "Mood" with value "Calm; Dark;;" adds "Calm" and "Dark" under
                // "CUSTOM_Mood".
                if (gameBase?.CustomFields?.Count > 0)
                {
                    foreach (CustomField customField in gameBase.CustomFields)
                    {
                        if (!String.IsNullOrWhiteSpace(customField.Value))
                        {
                            foreach (string value in customField.Value.Split(';', StringSplitOptions.None))
                            {
                                if (!String.IsNullOrWhiteSpace(value))
                                {
                                    this._FilterValues.GetOrAdd("CUSTOM_" + customField.Name, new ConcurrentDictionary<string, object>()).TryAdd(value.Trim(), null);
                                }
                            }
                        }
                    }
                }

                // Each storefront check that succeeds adds that store's comparison-type key, with
                // the comparison type as its value. A game found in several stores adds several
                // keys, and the ids written to storeId are ignored.
                if (game?.HasSteamAppId(out storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsSteam.Key, FieldComparisonTypes.IsSteam);
                }

                if (game?.HasEpicGamesId(out storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsEpicGames.Key, FieldComparisonTypes.IsEpicGames);
                }

                if (game?.HasUplayGameId(out storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsUplay.Key, FieldComparisonTypes.IsUplay);
                }

                if (game?.HasOriginAppId(true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsOrigin.Key, FieldComparisonTypes.IsOrigin);
                }

                if (game?.HasAmazonGamesId(ref storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsAmazon.Key, FieldComparisonTypes.IsAmazon);
                }

                if (game?.HasStoreId(GameBase.XboxPrefix, out storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsXbox.Key, FieldComparisonTypes.IsXbox);
                }

                if (game?.HasGogAppId(out storeId, true) == true)
                {
                    this._FilterValues.GetOrAdd(Fields.Storefront.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.IsGog.Key, FieldComparisonTypes.IsGog);
                }

                // Game-save values are collected only when IsPremium is set. The flags come from
                // GetGameSavesValue, and local and cloud variants count the same: flags holding
                // only CloudSaveState add HasAnySaveState but not HasAnySavedGame.
                if (Root.StateManager.IsPremium)
                {
                    Fields.GameSaveFlag saveFlags = (Fields.GameSaveFlag)Fields.GetGameSavesValue(gameBase);

                    if (saveFlags.HasFlag(Fields.GameSaveFlag.SavedGame) || saveFlags.HasFlag(Fields.GameSaveFlag.CloudSavedGame))
                    {
                        this._FilterValues.GetOrAdd(Fields.GameSaves.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.HasAnySavedGame.Key, FieldComparisonTypes.HasAnySavedGame);
                    }

                    if (saveFlags.HasFlag(Fields.GameSaveFlag.SaveState) || saveFlags.HasFlag(Fields.GameSaveFlag.CloudSaveState))
                    {
                        this._FilterValues.GetOrAdd(Fields.GameSaves.Key, new ConcurrentDictionary<string, object>()).TryAdd(FieldComparisonTypes.HasAnySaveState.Key, FieldComparisonTypes.HasAnySaveState);
                    }
                }
            }
        }
    }
}
