/*
 * UpdateNodes rebuilds the sidebar's node list for one filter type and picks the node to select.
 * On its first run it also builds the details pane for that node; on later runs it only refreshes
 * when the sidebar is hidden. The static predicates test a game or playlist against a sidebar
 * value. Most of them prefix the value with three backticks and negate a DataManager filtered-out
 * check. Calls share the _settingsLoaded, _missingMediaPromptShown and _treeView fields, so the
 * first call behaves differently from every later one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel : ViewModelBase
    {
        #region Methods

        public void UpdateNodes(string filterType, string selectedValue)
        {
            // The whole rebuild is marshalled through Threading.Invoke at Normal priority. The
            // nested invokes below run at Input priority, after this body has set Nodes.
            Threading.Invoke(() =>
            {
                // Nodes is cleared before the list is built and then assigned a new list, so the
                // property is replaced rather than changed in place.
                Nodes = null;

                List<NodeList.Node> nodes;
                // Both branches pass the same seven visibility and missing-media flags from the
                // main view model; the setting only chooses whether counts are included.
                if (Root.DataManager.Settings.ShowSidebarCounts)
                {
                    nodes = NodeList.GetSortedNodes(NodesManager.GetFilterValuesWithCounts(filterType, App.MainViewModel.ShowHiddenGames, App.MainViewModel.ShowBrokenGames, App.MainViewModel.HideGamesMissingVideos, App.MainViewModel.HideGamesMissingBoxFrontImage, App.MainViewModel.HideGamesMissingScreenshotImage, App.MainViewModel.HideGamesMissingClearLogoImage, App.MainViewModel.HideGamesMissingBackgroundImage));
                }
                else
                {
                    nodes = NodeList.GetSortedNodes(NodesManager.GetFilterValues(filterType, App.MainViewModel.ShowHiddenGames, App.MainViewModel.ShowBrokenGames, App.MainViewModel.HideGamesMissingVideos, App.MainViewModel.HideGamesMissingBoxFrontImage, App.MainViewModel.HideGamesMissingScreenshotImage, App.MainViewModel.HideGamesMissingClearLogoImage, App.MainViewModel.HideGamesMissingBackgroundImage));
                }

                // If selectedValue is not in the new list, the first node is used instead. For
                // example, a stale value with three nodes present selects nodes[0]. With an empty
                // list, selectedNode stays null and nothing is marked selected.
                NodeList.Node selectedNode = NodeList.GetByValue(nodes, selectedValue);
                if (selectedNode == null && nodes.Count > 0)
                {
                    selectedNode = nodes[0];
                }
                if (selectedNode != null)
                {
                    selectedNode.Selected = true;
                }

                // The toggle button is 19 wide for the PlatformCategory filter and 5 for every
                // other filter.
                TreeViewToggleButtonWidth = filterType == FilterTypes.PlatformCategory ? 19 : 5;
                Nodes = nodes;

                // The details pane is built only on the first call; _settingsLoaded is set at the
                // end of this block, so later calls skip it.
                if (!_settingsLoaded)
                {
                    List<Game> games = null;

                    if (selectedNode != null)
                    {
                        // Games are searched only when a node exists; otherwise games stays null
                        // and is passed as null to the details view models.
                        games = this.Search(false, false, selectedNode, null, false);
                    }

                    if (selectedNode?.FilterType == FilterTypes.Platform)
                    {
                        // The platform is found by a Name equal to the node's BackendValue. If
                        // there is no match, the pane falls back to an empty GameDetailsViewModel.
                        var platform = Root.DataManager.Platforms.Values.FirstOrDefault(p => p != null && p.Name?.Equals(selectedNode.BackendValue) == true) as Platform;

                        if (platform != null)
                        {
                            App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(platform, null, games);
                        }
                        else
                        {
                            App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                        }
                    }
                    else if (selectedNode?.FilterType == FilterTypes.PlatformCategory)
                    {
                        // A category node's value is tried first as a platform, then as a platform
                        // category, then as a playlist. The first match builds the pane, and no
                        // match gives an empty GameDetailsViewModel.
                        var platformCategory = Root.DataManager.Platforms.Values.FirstOrDefault(p => p != null && p.Name?.Equals(selectedNode.BackendValue) == true) as Platform;
                        if (platformCategory != null)
                        {
                            App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(platformCategory, null, games);
                        }
                        else
                        {
                            var category = Root.DataManager.PlatformCategories.Values.FirstOrDefault(p => p != null && p.Name?.Equals(selectedNode.BackendValue) == true);
                            if (category != null)
                            {
                                App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(category, null, games);
                            }
                            else
                            {
                                var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p?.Name?.Equals(selectedNode.BackendValue) == true);
                                if (playlist == null)
                                {
                                    App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                                }
                                else
                                {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(playlist, null, games);
                                }
                            }
                        }
                    }
                    else if (selectedNode?.FilterType == FilterTypes.Playlists)
                    {
                        var theData = Root.DataManager.Playlists.Values.FirstOrDefault(p => p?.Name?.Equals(selectedNode.BackendValue) == true);
                        if (theData == null)
                        {
                            App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                        }
                        else
                        {
                            App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(theData, null, games);
                        }
                    }
                    else if (selectedNode != null)
                    {
                        // All other filter types build the pane from the filter type and backend
                        // value themselves, with the games found above.
                        App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(selectedNode.FilterType, selectedNode.BackendValue, games, null);
                    }
                    else
                    {
                        App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                    }

                    _settingsLoaded = true;
                }
                else if (App.MainViewModel.SideBarVisibility != Visibility.Visible)
                {
                    // On later calls this runs only when the sidebar is not visible. The search is
                    // queued and the details pane is reset to an empty GameDetailsViewModel.
                    Threading.PriorityQueue(() => { this.Search(false, false, selectedNode, null, false); App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel(); });
                }

                if (filterType == FilterTypes.MissingMedia)
                {
                    Threading.Invoke(() =>
                    {
                        if (!_missingMediaPromptShown)
                        {
                            // Starting at No means an exception thrown by the prompt, which is
                            // swallowed, is treated as a No answer.
                            var result = MessageBoxResult.No;
                            try
                            {
                                result = MessageBoxManager.PromptYesNo(Strings.PromptMissingMediaCheck, MessageBoxResult.No);
                            }
                            catch
                            {
                            }

                            if (result == MessageBoxResult.Yes)
                            {
                                // The flag is set only on Yes. It keeps the prompt from
                                // reappearing while the missing-media refresh runs and then the
                                // image refresh runs. After both finish, queued work waits 500 ms
                                // and clears it. A No answer leaves it false, so the prompt shows
                                // on the next MissingMedia update.
                                _missingMediaPromptShown = true;
                                RefreshAllMissingMediaMenuAction.Go(() =>
                                {
                                    RefreshAllImagesMenuAction.Go(() =>
                                    {
                                        Threading.Queue(() =>
                                        {
                                            Thread.Sleep(500);
                                            _missingMediaPromptShown = false;
                                        });
                                    });
                                });
                            }
                        }
                    }, DispatcherPriority.Input);
                }

                if (selectedNode != null)
                {
                    Threading.Invoke(() =>
                        {
                            // The node is selected only when no tree view is attached or the tree
                            // shows a different item. GetTreeViewItem is then called for the node
                            // when a tree view exists.
                            if (_treeView == null || _treeView.SelectedItem != selectedNode)
                            {
                                SelectNode(selectedNode);
                                if (_treeView != null)
                                {
                                    TreeViewHelper.GetTreeViewItem(_treeView, selectedNode);
                                }
                            }
                        }, DispatcherPriority.Input);
                }
            }, DispatcherPriority.Normal);
        }

        internal static bool MatchesGenreOrSubGenre(Game game, string value)
        {
            // A genre matches when it equals the value or starts with the value plus " / ". For
            // example, "Action" matches "Action / Shooter" but not "Action-Adventure". Null genres
            // never match.
            return game.Genres.Any(genre => genre?.Equals(value) == true || (genre?.StartsWith(value + " / ") ?? false));
        }

        internal static bool IncludesGenre(Game game, string value)
        {
            // Each Includes method negates the filtered-out check for the backtick-prefixed value.
            // Multi-value fields use the multi-value check and single fields use the standard
            // check; genres are copied to an array first.
            return !DataManager.FilteredOutCheckMultiValue(game.Genres.ToArray(), "```" + value);
        }

        internal static bool IncludesDeveloper(Game game, string value)
        {
            return !DataManager.FilteredOutCheckMultiValue(game.Developers, "```" + value);
        }

        internal static bool IncludesPublisher(Game game, string value)
        {
            return !DataManager.FilteredOutCheckMultiValue(game.Publishers, "```" + value);
        }

        internal static bool IncludesRating(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.Rating, "```" + value);
        }

        internal static bool IncludesReleaseType(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.ReleaseType, "```" + value);
        }

        internal static bool IncludesPlayMode(Game game, string value)
        {
            return !DataManager.FilteredOutCheckMultiValue(game.PlayModes, "```" + value);
        }

        internal static bool IncludesRegion(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.Region, "```" + value);
        }

        internal static bool IncludesSeries(Game game, string value)
        {
            return !DataManager.FilteredOutCheckMultiValue(game.SeriesValues, "```" + value);
        }

        internal static bool IncludesStatus(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.Status, "```" + value);
        }

        internal static bool IncludesSource(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.Source, "```" + value);
        }

        internal static bool IncludesPlatform(Game game, string value)
        {
            return !DataManager.FilteredOutCheckStandardValue(game.Platform, "```" + value);
        }

        internal static bool IncludesPlatformOfCategory(Game game, string value)
        {
            // This uses the same check on game.Platform as IncludesPlatform.
            return !DataManager.FilteredOutCheckStandardValue(game.Platform, "```" + value);
        }

        internal static bool MatchesSearch(Game game, string searchText)
        {
            // SearchValueFound uses the newer syntax unless the UseOldSearchSyntax setting is on.
            // MatchesSearchText and MatchesSearchQuery have the same body.
            return DataManagerBase.SearchValueFound(searchText, game, !Root.DataManager.Settings.UseOldSearchSyntax);
        }

        internal static bool IncludesDatabaseId(Game game, string value)
        {
            int? id = game.ValtaLorDbId;
            // A null database id becomes an empty string before the check; an id of 42 is compared
            // as "42".
            return !DataManager.FilteredOutCheckStandardValue((id == null ? null : id.ToString()) ?? string.Empty, "```" + value);
        }

        internal static bool MatchesMaxPlayers(Game game, string value)
        {
            // A null MaxPlayers never matches. Otherwise the count's ToString text must equal
            // value exactly, so 4 matches "4" but not "04".
            return game.MaxPlayers.HasValue && game.MaxPlayers.Value.ToString().Equals(value);
        }

        internal static bool IncludesReleaseYear(Game game, string value)
        {
            // The year is formatted with the invariant culture, so 1998 is "1998". A null release
            // date is checked as an empty string.
            return !DataManager.FilteredOutCheckStandardValue((game.ReleaseDate == null ? null : game.ReleaseDate.GetValueOrDefault().Year.ToString(CultureInfo.InvariantCulture)) ?? string.Empty, "```" + value);
        }

        internal static bool IsNamedPlaylist(Playlist playlist, string value)
        {
            // String == is an ordinal, case-sensitive comparison, and two null names count as
            // equal.
            return playlist.Name == value;
        }

        internal static bool MatchesSearchText(Game game, string searchText)
        {
            return DataManagerBase.SearchValueFound(searchText, game, !Root.DataManager.Settings.UseOldSearchSyntax);
        }

        internal static bool LacksCustomField(Game game, string fieldName)
        {
            // Field names are compared ignoring case, and fields with a null name never match;
            // this is the exact negation of HasCustomField.
            return !game.CustomFields.Any(field => field.Name?.Equals(fieldName, StringComparison.OrdinalIgnoreCase) == true);
        }

        internal static bool HasCustomField(Game game, string fieldName)
        {
            return game.CustomFields.Any(field => field.Name?.Equals(fieldName, StringComparison.OrdinalIgnoreCase) == true);
        }

        internal static bool HasCustomFieldValue(Game game, string fieldName, string value)
        {
            // Unlike the Includes methods, value is passed without the backtick prefix. A null
            // field value is checked as an empty string, and any one matching field is enough.
            return game.CustomFields.Any(field => field.Name?.Equals(fieldName, StringComparison.OrdinalIgnoreCase) == true && !DataManager.FilteredOutCheckStandardValue(field.Value ?? string.Empty, value));
        }

        internal static bool MatchesSearchQuery(Game game, string searchText)
        {
            return DataManagerBase.SearchValueFound(searchText, game, !Root.DataManager.Settings.UseOldSearchSyntax);
        }
        #endregion
    }
}
