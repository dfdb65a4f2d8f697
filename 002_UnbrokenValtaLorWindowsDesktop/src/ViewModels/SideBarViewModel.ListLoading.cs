/*
 * Loads the side bar's filter tree and applies node selections to the rest of the main window.
 * ListLoad builds and sorts the nodes, keeps the user's expanded nodes and selected node, and on
 * the first load fills the game list and details pane. After that it queues further work on the UI
 * dispatcher, where ListLoadState carries the chosen node and scroll offset to those later
 * callbacks. NodeSelection applies one selection: it refilters games, swaps the details view model
 * and notifies plugins, but drops its work once a newer selection or a different details view has
 * taken over. The helpers share state through SideBarViewModel fields such as selectionInstance,
 * contentLoaded and missingMediaPromptShowing, and through App.MainViewModel.GameDetailsViewModel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using Caliburn.Micro;
using ValtaLor.Writers;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using BadgeManager = Unbroken.ValtaLor.BadgeManager;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel : ViewModelBase
    {



        private sealed partial class PlaylistDialogFlow
        {
            /// <summary>
            /// Shows the playlist editor as a modal dialog and, only when it returns true, stores
            /// the edited playlist, saves, and rebuilds the side bar and game list; a false or null
            /// result changes nothing.
            /// </summary>
            internal void ShowPlaylistDialog()
            {
                // ShowDialog returns a nullable bool, so GetValueOrDefault treats a dialog closed
                // without a result the same as Cancel.
                var dialogResult = new WindowManager().ShowDialog(_Editor);
                if (dialogResult.GetValueOrDefault())
                {
                    // Registers the edited playlist under its PlaylistId; the factory delegate
                    // ignores its key and returns the editor's playlist, and it is created once
                    // and cached in the field so later calls reuse it.
                    Root.DataManager.Playlists.GetOrAdd(
                        _Editor.Playlist.PlaylistId,
                        _GetPlaylistFunc ?? (_GetPlaylistFunc = new
                            System.Func<string, Playlist>(
                                GetPlaylist)));
                    // The data is saved before the side bar is repopulated, so the rebuilt lists
                    // read the stored playlist set.
                    Root.DataManager.Save(false)
                        ;
                    // The current playlist filter is read before Repopulate runs, so the value
                    // handed to PopulateGames afterwards is the filter that was active before the
                    // tree was rebuilt.
                    var selectedPlaylist = _Owner.
                        _SideBar.filterPlaylist;
                    // Rebuilds the side bar through the main view model's instance rather than
                    // through _Owner, and passes null for the node argument.
                    App.MainViewModel.SideBarViewModel
                        .Repopulate(true, true, null,
                                    false)
                        ;
                    // Refills the game list with the playlist filter captured above, without
                    // naming a node.
                    _Owner
                        ._SideBar.PopulateGames(
                            true, true, null,
                            selectedPlaylist);
                }
            }

            /// <summary>
            /// The factory used by GetOrAdd; the key is not read, so every id maps to the same
            /// edited playlist.
            /// </summary>
            internal Playlist
                GetPlaylist(string
                                          s)
            {
                return _Editor.Playlist;
            }
        }

        /// <summary>
        /// Holds everything one side bar selection needs, so Apply can run later on the dispatcher
        /// and still tell whether its selection is still the current one.
        /// </summary>
        private sealed class NodeSelection
        {
            /// <summary>
            /// Copy of the side bar's selectionInstance taken when this selection began; any later
            /// selection replaces the side bar's value, and this object then stops doing work.
            /// </summary>
            public System.Guid m_SelectionInstance;
            public SideBarViewModel _SideBar;
            /// <summary>
            /// The details view model that was current when the selection began; Apply compares it
            /// by reference with the live one to detect that something else replaced the details
            /// pane.
            /// </summary>
            public GameDetailsViewModel _GameDetails;
            public NodeList.Node _Node;
            /// <summary>
            /// Predicate caches, each filled on first use with the matching IsNode method so one
            /// delegate per object is reused.
            /// </summary>
            public System.Func<PlatformBase, bool> _PlatformPredicate;
            public System.Func<PlatformCategory, bool> m_CategoryPredicate;
            public System.Func<Playlist, bool> _PlaylistPredicate;
            /// <summary>
            /// Applies the selection: it resets filters when the node changed, repopulates games,
            /// swaps the details view model by filter type, raises property changes, updates the
            /// selected platform and notifies system event plugins, in that order.
            /// </summary>
            internal void Apply()
            {
                // A stale selection returns before touching anything, so a slow earlier click
                // cannot overwrite the result of a newer one.
                if (m_SelectionInstance !=
                    _SideBar.selectionInstance ||
                    !ReferenceEquals(_GameDetails,
                                     App.MainViewModel.GameDetailsViewModel))
                {
                    return;
                }

                // True when the node being applied has the same UniqueId as the side bar's
                // selected node, for example re-applying the node that is already selected; then
                // existing filters and the details pane are kept.
                var sameNode = _Node
                    .UniqueId ==
                                (_SideBar.selectedNode?.UniqueId);
                // Moving to a different node clears the playlist filter, the applied-filter flag
                // and the filter cache, so the new node's games are not narrowed by the old node's
                // filters.
                if (!sameNode)
                {
                    _SideBar.filterPlaylist = null;
                    _SideBar.FiltersApplied = false;
                    _SideBar.filterCache = null;
                }

                // The first flag is sameNode, and the second is true only when sameNode and
                // restoreGameScrollPosition are both true, so a new node never restores the old
                // scroll position; the returned games feed the badge check and the details view
                // model below.
                var games = _SideBar
                    .PopulateGames(
                        sameNode,
                        sameNode && _SideBar
                            .restoreGameScrollPosition,
                        _Node)
                    ;

                if (!sameNode)
                {
                    // A missing DataManager or Settings gives null, which GetValueOrDefault turns
                    // into false, so the check runs unless warnings are explicitly disabled.
                    if (!(Root.DataManager?
                            .Settings?.DisableCheevoWarnings).GetValueOrDefault())
                    {
                        // A new AchievementsBadge is created only to read its UniqueId for the
                        // active-id lookup and to pass to ToggleBadge.
                        var cheevoBadge =
                            new AchievementsBadge();
                        // Acts only when the achievements badge is among the active ids and the
                        // scanner reports that the newly listed games need a scan; the badge is
                        // then toggled and a notification is sent.
                        if (
                            BadgeManager
                                .ActiveIds.Contains(
                                    cheevoBadge.UniqueId) &&
                            AchievementScanner
                                .NeedsScan(
                                    games))
                        {
                            BadgeManager.ToggleBadge(
                                cheevoBadge);
                            NotificationCenter
                                .SendCheevoBadgeDisabledNotification();
                        }
                    }
                }

                // The details pane is replaced only on a node change; re-applying the same node
                // keeps the current view model.
                if (!sameNode)
                {
                    
                    if (_Node.FilterType ==
                        FilterTypes.Platform)
                    {
                        // Finds the platform whose Name exactly equals the node's BackendValue; a
                        // match that is a PlatformBase but not a Platform becomes null after the
                        // as cast, and that falls through to the empty details view.
                        var platform =
                            ((DataManagerBase)Root.DataManager).Platforms
                                .Values
                                .FirstOrDefault(
                                    _PlatformPredicate ??
                                    (_PlatformPredicate =
                                        IsNodePlatform)) as
                                Platform;
                        if (platform == null)
                        {
                            App.MainViewModel
                                    .GameDetailsViewModel =
                                new GameDetailsViewModel(
                                    null);
                        }
                        else
                        {
                            // The view model is built first and the staleness check repeated
                            // afterwards, so a selection that became stale meanwhile disposes its
                            // new model instead of installing it.
                            var viewModel =
                                new PlatformFiltersDetailsViewModel(
                                    platform, null,
                                    games);
                            if (m_SelectionInstance !=
                                _SideBar.selectionInstance ||
                                !ReferenceEquals(
                                    _GameDetails,
                                    App.MainViewModel
                                        .GameDetailsViewModel))
                            {
                                viewModel.Dispose();
                                return;
                            }

                            App.MainViewModel
                                    .GameDetailsViewModel =
                                viewModel;
                        }
                    }
                    else if (_Node
                                 .FilterType ==
                             FilterTypes
                                 .PlatformCategory)
                    {
                        // Category nodes are matched by name against PlatformCategories only; no
                        // category with that name gives an empty GameDetailsViewModel.
                        var platform =
                            Root.DataManager
                                .PlatformCategories
                                .Values.FirstOrDefault(
                                    m_CategoryPredicate ??
                                    (m_CategoryPredicate =
                                        IsNodeCategory));

                        if (platform != null)
                        {
                            var viewModel =
                                new PlatformFiltersDetailsViewModel(
                                    platform, null,
                                    games);
                            if (m_SelectionInstance !=
                                _SideBar.selectionInstance ||
                                !ReferenceEquals(
                                    _GameDetails,
                                    App.MainViewModel
                                        .GameDetailsViewModel))
                            {
                                viewModel.Dispose();
                                return;
                            }

                            App.MainViewModel
                                    .GameDetailsViewModel =
                                viewModel;
                        }
                        else
                        {
                            App.MainViewModel
                                    .GameDetailsViewModel =
                                new GameDetailsViewModel(
                                    null);
                        }
                    }
                    else if (_Node
                                 .FilterType ==
                             FilterTypes
                                 .Playlists)
                    {
                        // Playlist nodes are matched by playlist Name, not by id, so two playlists
                        // with the same name resolve to the first one enumerated.
                        var playlist =
                            Root.DataManager.Playlists
                                .Values.FirstOrDefault(
                                    _PlaylistPredicate ??
                                    (_PlaylistPredicate =
                                        IsNodePlaylist));

                        if (playlist != null)
                        {

                            var viewModel =
                                new PlatformFiltersDetailsViewModel(
                                    playlist, null,
                                    games);
                            if (m_SelectionInstance !=
                                _SideBar
                                    .selectionInstance ||
                                !ReferenceEquals(_GameDetails, App.MainViewModel.GameDetailsViewModel))
                            {
                                viewModel.Dispose();
                                return;
                            }

                            App.MainViewModel
                                    .GameDetailsViewModel =
                                viewModel;
                        }
                        else
                        {
                            App.MainViewModel
                                    .GameDetailsViewModel =
                                new GameDetailsViewModel(
                                    null);
                        }
                    }
                    else
                    {
                        // Any other filter type builds its details from the node's FilterType and
                        // BackendValue directly, with no lookup.
                        var viewModel =
                            new PlatformFiltersDetailsViewModel(
                                _Node.FilterType,
                                _Node.BackendValue,
                                games);
                        // This branch re-checks only the selection instance, not the details view
                        // model reference.
                        if (m_SelectionInstance !=
                            _SideBar.selectionInstance)
                        {
                            viewModel.Dispose();
                            return;
                        }

                        App.MainViewModel
                                .GameDetailsViewModel =
                            viewModel;
                    }
                }

                // Property names are passed as expressions, so the notifications follow renames of
                // SelectedFilterValue and SelectedNode.
                _SideBar
                        .NotifyOfPropertyChange<
                            string>(
                            ()
                                => _SideBar
                                    .SelectedFilterValue)
                    ;
                _SideBar
                        .NotifyOfPropertyChange<
                            NodeList.Node>(
                            ()
                                => _SideBar
                                    .SelectedNode)
                    ;
                // The selected platform follows whatever details view model is now current; a
                // plain GameDetailsViewModel or a filter view with no Platform sets it to null.
                var detailsViewModel = App.MainViewModel
                    ?.GameDetailsViewModel as
                    PlatformFiltersDetailsViewModel;
                if (detailsViewModel == null ||
                    detailsViewModel.Platform == null)
                {
                    Root.StateManager.SelectedPlatform =
                        null;
                }
                else
                {
                    Root.StateManager.SelectedPlatform =
                        detailsViewModel.Platform;
                }

                // Every system events plugin receives SelectionChanged; an exception from one is
                // logged and ignored so the remaining plugins are still notified.
                foreach (ISystemEventsPlugin plugin
                         in
                         Root.SystemEventsPlugins.Values)
                {
                    try
                    {
                        plugin
                            .OnEventRaised(
                                "SelectionChanged");
                    }
                    catch (Exception eException)
                    {
                        Root.Logging
                            .PublishIgnoredException(
                                eException);
                    }
                }
            }

            /// <summary>
            /// Matches a platform whose Name equals the node's BackendValue; a null platform or
            /// null Name gives false.
            /// </summary>
            internal bool
                IsNodePlatform(
                    PlatformBase p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           _Node
                               .BackendValue)).GetValueOrDefault();
            }

            /// <summary>
            /// Same name test as IsNodePlatform, applied to platform categories.
            /// </summary>
            internal bool IsNodeCategory(
                PlatformCategory p)
            {
                return p != null && (p.Name?.Equals(_Node
                                            .BackendValue))
                                        .GetValueOrDefault();
            }

            /// <summary>
            /// Same name test, applied to playlists.
            /// </summary>
            internal bool
                IsNodePlaylist(
                    Playlist p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           _Node
                               .BackendValue)).GetValueOrDefault();
            }
        }

        /// <summary>
        /// Carries menu placement values so the shared hamburger menu can be opened later at a
        /// given target.
        /// </summary>
        private sealed class HamburgerMenuOpener
        {
            /// <summary>
            /// When set, Open reads HamburgerMenu.Instance but leaves its placement and open state
            /// unchanged.
            /// </summary>
            public bool cacheOnly;
            public PlacementMode m_Placement;
            public Rect placementRectangle;
            public UIElement placementTarget;
            /// <summary>
            /// Placement, rectangle and target are assigned before IsOpen is set, so the menu opens
            /// at the requested position.
            /// </summary>
            internal void Open()
            {
                var contextMenu =
                    HamburgerMenu.Instance;
                if (!cacheOnly)
                {
                    contextMenu.Placement =
                        m_Placement;
                    contextMenu.PlacementRectangle =
                        placementRectangle;
                    contextMenu.PlacementTarget =
                        placementTarget;
                    contextMenu.IsOpen = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Loads one list type into the side bar tree; the cached action fields hold delegates
        /// created on first use for the missing media prompt chain.
        /// </summary>
        private sealed class ListLoad
        {
            /// <summary>
            /// When true, the previous tree's selection, expanded nodes and scroll offset are
            /// carried into the new tree; when false, the tree is rebuilt from scratch.
            /// </summary>
            public bool restoreSelection;
            public SideBarViewModel sideBar;
            public string m_ListType;
            /// <summary>
            /// Passed through to PopulateGames; on later loads it also forces games to be
            /// repopulated even while the side bar is visible.
            /// </summary>
            public bool m_ForceNewModel;
            public System.Action endMissingMediaPromptAction;
            public System.Action m_QueueEndMissingMediaPromptAction;
            public System.Action _RefreshAllImagesAction;
            public System.Action promptMissingMediaCheckAction;
            /// <summary>
            /// Builds the sorted node list, restores expansion and selection, publishes the nodes,
            /// then either populates games at once on the first load or queues the work, and
            /// finally may queue the missing media prompt and scrolling to the node.
            /// </summary>
            internal void LoadNodes()
            {
                // State shared with callbacks queued below, because they run after this method has
                // returned.
                var state = new ListLoadState();
                state._Load = this;
                // Previous selection, nodes and scroll offset are captured before Nodes is
                // replaced, because replacing it loses them.
                var previousNode =
                    restoreSelection
                        ? sideBar
                            .selectedNode
                        : null;
                IEnumerable<NodeList.Node> previousNodes;
                previousNodes = restoreSelection
                    ? sideBar.Nodes
                    : null;
                state.m_ScrollOffset = restoreSelection
                    ? sideBar
                        .GetTreeScrollOffset()
                    : 0d;
                // Without restoring, the tree is emptied first, so the old nodes are not shown
                // while the new ones are built.
                if (!restoreSelection)
                {
                    sideBar.Nodes = null;
                }

                List<NodeList.Node> sortedNodes;
                // The two branches pass the same visibility filters and differ only in whether
                // game counts are computed for each node.
                if (!Root.DataManager.Settings
                        .ShowSidebarCounts)
                {
                    sortedNodes =
                        NodeList.GetSortedNodes(
                            NodesManager
                                .GetFilterValues(
                                    m_ListType,
                                    App.MainViewModel
                                        .ShowHiddenGames,
                                    App.MainViewModel
                                        .ShowBrokenGames,
                                    App.MainViewModel
                                        .HideGamesMissingVideos,
                                    App.MainViewModel
                                        .HideGamesMissingBoxFrontImage,
                                    App.MainViewModel
                                        .HideGamesMissingScreenshotImage,
                                    App.MainViewModel
                                        .HideGamesMissingClearLogoImage,
                                    App.MainViewModel
                                        .HideGamesMissingBackgroundImage));
                }
                else
                {
                    sortedNodes =
                        NodeList.GetSortedNodes(
                            NodesManager
                                .GetFilterValuesWithCounts(
                                    m_ListType,
                                    App.MainViewModel
                                        .ShowHiddenGames,
                                    App.MainViewModel
                                        .ShowBrokenGames,
                                    App.MainViewModel
                                        .HideGamesMissingVideos,
                                    App.MainViewModel
                                        .HideGamesMissingBoxFrontImage,
                                    App.MainViewModel
                                        .HideGamesMissingScreenshotImage,
                                    App.MainViewModel
                                        .HideGamesMissingClearLogoImage,
                                    App.MainViewModel
                                        .HideGamesMissingBackgroundImage));
                }

                // Re-expands in the new list each node that was expanded before, matched by
                // UniqueId; nodes that no longer exist are skipped.
                if (previousNodes != null)
                {
                    var enumerable =
                        NodeList.GetExpandedNodes(
                            previousNodes);
                    foreach (var expandedNode in
                             from node in
                             enumerable
                             let match =
                             NodeList.GetById(
                                 sortedNodes,
                                 node.UniqueId)
                             where match != null
                             select match)
                    {
                        expandedNode.Expanded = true;
                    }
                }

                // state.node is the node whose games will be shown and which the tree scrolls to;
                // it stays null when the list is empty.
                state.node = null;
                // After the first load the previously selected node is preferred; before it, the
                // id saved in settings is used.
                if (sideBar
                    .contentLoaded)
                {
                    if (previousNode != null)
                    {
                        // The previous node is looked up by UniqueId because the node objects are
                        // rebuilt on each load.
                        state.node = NodeList.GetById(
                            sortedNodes,
                            previousNode.UniqueId);
                        if (state.node != null)
                        {
                            state.node.Selected = true;
                        }
                        else if (sortedNodes.Count > 0)
                        {
                            // When the previous node is gone, the first node is marked selected
                            // but state.node stays null, so no populate or scroll targets it.
                            sortedNodes.ElementAt(0)
                                      .Selected = true;
                        }
                    }
                    else if (sortedNodes.Count > 0)
                    {
                        state.node =
                            sortedNodes.ElementAt(0);
                        state.node.Selected = true;
                    }
                }
                else if (string.IsNullOrEmpty(
                             Root.DataManager.Settings
                                 .SideBarValueId))
                {
                    if (sortedNodes.Count > 0)
                    {
                        state.node =
                            sortedNodes.ElementAt(0);
                        state.node.Selected = true;
                    }
                }
                else
                {
                    // Restores the selection saved in settings; when the id no longer exists the
                    // first node is used, as with an empty id.
                    var savedNode =
                        NodeList.GetById(
                            sortedNodes,
                            Root.DataManager.Settings.SideBarValueId);
                    if (savedNode == null)
                    {
                        if (sortedNodes.Count > 0)
                        {
                            state.node =
                                sortedNodes.ElementAt(0);
                            state.node.Selected = true;
                        }
                    }
                    else
                    {
                        state.node = savedNode;
                        state.node.Selected = true;
                        // Parents are expanded so a saved node deep in the tree is visible once
                        // selected.
                        NodeList.ExpandParents(state.node);
                    }
                }

                // The toggle column is 19 wide when any node has children and 5 when the list is
                // flat.
                sideBar
                        .TreeViewToggleButtonWidth =
                    sortedNodes.Any(
                                  Lambdas.HasChildNodesPredicate ??
                                  (Lambdas.HasChildNodesPredicate =
                                      Lambdas.Instance.HasChildNodes))
                              ? 19
                              : 5;

                // nodeSelected is reset before Nodes is assigned and the change raised.
                sideBar.nodeSelected =
                    false;
                sideBar.Nodes =
                    sortedNodes;
                sideBar
                        .NotifyOfPropertyChange<
                            IEnumerable<NodeList.Node>>(
                            ()
                                => sideBar.Nodes)
                    ;
                // The scroll offset is restored after the new nodes are published, since earlier
                // there are no items to scroll.
                if (restoreSelection)
                {
                    sideBar
                        .RestoreTreeScrollOffset(
                            state.m_ScrollOffset);
                }

                // On later loads games are repopulated only when the side bar is hidden or a new
                // model is forced, and then through the priority queue; a visible side bar without
                // forcing gets no repopulation here.
                if (sideBar
                    .contentLoaded)
                {
                    if (App.MainViewModel
                            .SideBarVisibility !=
                        Visibility.Visible ||
                        m_ForceNewModel)
                    {
                        Threading.PriorityQueue(
                            state.PopulateNode);
                    }
                }
                else
                {
                    // First load: games are populated synchronously for the chosen node, and stay
                    // null when no node was chosen.
                    List<Game> gameList = null;
                    if (state.node != null)
                    {
                        gameList =
                            sideBar
                                .PopulateGames(
                                    false, false, state.node,
                                    null,
                                    m_ForceNewModel);
                    }

                    // On a fresh first load the details pane is rebuilt for the chosen node, using
                    // the same lookups as NodeSelection.Apply.
                    if (!restoreSelection)
                    {
                        if (state.node?.FilterType ==
                            FilterTypes.Platform)
                        {
                            // A platform node becomes a platform details view only when the lookup
                            // yields a Platform; otherwise an empty details view is used.
                            if (
                                ((DataManagerBase)Root.DataManager)
                                    .Platforms.Values
                                    .FirstOrDefault(
                                        state.IsNodePlatform)
                                as
                                    Platform is
                                    { } platform)
                            {
                                App.MainViewModel
                                    .GameDetailsViewModel =
                                    new
                                        PlatformFiltersDetailsViewModel(
                                            platform,
                                            null,
                                            gameList);
                            }
                            else
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        GameDetailsViewModel(
                                            null);
                            }
                        }
                        else if (state.node
                                     ?.FilterType ==
                                 FilterTypes
                                     .PlatformCategory)
                        {
                            // Declared dynamic because it may hold a category or a playlist, so
                            // the constructor overload below is chosen at run time from the
                            // matched type.
                            dynamic platform;
                            // A category node is tried first as a platform with the same name,
                            // then as a category, then as a playlist; the first match wins.
                            if (
                                ((DataManagerBase)Root.DataManager)
                                    .Platforms.Values
                                    .FirstOrDefault(
                                        state.IsNodeCategoryPlatform)
                                as
                                    Platform is
                                {
                                } matchedPlatform)
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        PlatformFiltersDetailsViewModel(
                                            matchedPlatform,
                                            null,
                                            gameList);
                            }
                            else if (
                                (platform = Root
                                            .DataManager
                                            .PlatformCategories
                                            .Values.FirstOrDefault(
                                                state.IsNodeCategory)) !=
                                null)
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        PlatformFiltersDetailsViewModel(
                                            platform,
                                            null,
                                            gameList);
                            }
                            else if (
                                (platform = Root
                                            .DataManager
                                            .Playlists
                                            .Values.FirstOrDefault(
                                                state.IsNodeCategoryPlaylist)) !=
                                null)
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        PlatformFiltersDetailsViewModel(
                                            platform,
                                            null,
                                            gameList);
                            }
                            else
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        GameDetailsViewModel(
                                            null);
                            }
                        }
                        else if (state.node
                                     ?.FilterType ==
                                 FilterTypes
                                     .Playlists)
                        {
                            // Playlist nodes are resolved by name, as in NodeSelection.Apply.
                            if (
                                Root.DataManager
                                    .Playlists.Values
                                    .FirstOrDefault(
                                        state.IsNodePlaylist) is
                                {
                                } playlist)
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        PlatformFiltersDetailsViewModel(
                                            playlist,
                                            null,
                                            gameList);
                            }
                            else
                            {
                                App.MainViewModel
                                        .GameDetailsViewModel =
                                    new
                                        GameDetailsViewModel(
                                            null);
                            }
                        }
                        else if (state.node != null)
                        {
                            // Other filter types need no lookup and are built from the node's
                            // FilterType and BackendValue.
                            App.MainViewModel
                                    .GameDetailsViewModel =
                                new
                                    PlatformFiltersDetailsViewModel(
                                        state.node
                                            .FilterType,
                                        state.node
                                            .BackendValue,
                                        gameList);
                        }
                        else
                        {
                            App.MainViewModel
                                    .GameDetailsViewModel =
                                new
                                    GameDetailsViewModel(
                                        null);
                        }
                    }

                    // Set once the first load has populated games, so every later load takes the
                    // queued path above.
                    sideBar
                            .contentLoaded = true;
                }

                // The missing media prompt is offered only when switching into the MissingMedia
                // list: either there were no previous nodes or the previous selection was not a
                // MissingMedia node.
                if (m_ListType ==
                    FilterTypes.MissingMedia)
                {
                    if (previousNodes == null ||
                        previousNode
                            ?.FilterType !=
                        FilterTypes.MissingMedia)
                    {
                        // Runs at Input priority through the dispatcher helper; the delegate is
                        // cached in the field after the first use.
                        Threading.Invoke(
                            promptMissingMediaCheckAction ??
                            (promptMissingMediaCheckAction =
                                PromptMissingMediaCheck),
                            DispatcherPriority.Input);
                    }
                }

                // Scrolling the tree to the chosen node is deferred to Input priority, when the
                // tree can contain the new nodes.
                if (state.node != null)
                {
                    Threading.Invoke(
                        state.ShowNodeInTree,
                        DispatcherPriority.Input);
                }
            }

            /// <summary>
            /// Asks whether to check for missing media and, on Yes, starts a chain that refreshes
            /// missing media, then all images, then clears the prompt flag; each step is handed the
            /// next as its action argument.
            /// </summary>
            internal void PromptMissingMediaCheck()
            {
                // While a previous Yes is still being processed, the flag makes this call a no-op.
                if (sideBar
                    .missingMediaPromptShowing)
                {
                    return;
                }

                // The default answer is No, and any exception from the prompt is treated as a No.
                try
                {
                    if (MessageBoxManager
                            .PromptYesNo(
                                Strings
                                    .PromptMissingMediaCheck,
                                MessageBoxResult.No) !=
                        MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                catch
                {
                    return;
                }

                // Set only after a Yes answer; a No or a thrown prompt leaves it false, and
                // EndMissingMediaPrompt at the end of the chain clears it.
                sideBar
                        .missingMediaPromptShowing = true;
                RefreshAllMissingMediaMenuAction
                    .Go(_RefreshAllImagesAction ??
                        (_RefreshAllImagesAction =
                            RefreshAllImages));
            }

            /// <summary>
            /// Second link of the chain: it starts the refresh of all images and passes the
            /// queueing step as its action.
            /// </summary>
            internal void
                RefreshAllImages()
            {
                RefreshAllImagesMenuAction.Go(
                    m_QueueEndMissingMediaPromptAction ??
                    (m_QueueEndMissingMediaPromptAction =
                        QueueEndMissingMediaPrompt));
            }

            /// <summary>
            /// Third link of the chain: it queues EndMissingMediaPrompt through the threading
            /// helper instead of running it directly.
            /// </summary>
            internal void QueueEndMissingMediaPrompt()
            {
                Threading.Queue(endMissingMediaPromptAction ??
                                (endMissingMediaPromptAction =
                                    EndMissingMediaPrompt));
            }

            /// <summary>
            /// Last link of the chain: it waits 500 ms and then clears the flag, so another prompt
            /// is blocked for that extra interval after the refresh chain ends.
            /// </summary>
            internal void EndMissingMediaPrompt()
            {
                Thread.Sleep(500);
                sideBar.missingMediaPromptShowing = false;
            }
        }

        /// <summary>
        /// Carries the node and scroll offset chosen by ListLoad.LoadNodes to the callbacks it
        /// queues; _Load gives them the load options and the side bar.
        /// </summary>
        private sealed class ListLoadState
        {
            /// <summary>
            /// The predicates below read this field each time they are called, so they match
            /// against the node held at that moment.
            /// </summary>
            public NodeList.Node node;
            public double m_ScrollOffset;
            public SideBarViewModel.ListLoad _Load;
            /// <summary>
            /// The name match used when a category node is first tried as a platform; like the
            /// other predicates here it compares Name with node.BackendValue exactly.
            /// </summary>
            internal bool IsNodeCategoryPlatform(
                PlatformBase p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           node
                               .BackendValue)).GetValueOrDefault();
            }

            internal bool IsNodeCategory(
                PlatformCategory p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           node
                               .BackendValue)).GetValueOrDefault();
            }

            internal bool
                IsNodeCategoryPlaylist(
                    Playlist p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           node
                               .BackendValue)).GetValueOrDefault();
            }

            internal bool IsNodePlatform(
                PlatformBase p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           node
                               .BackendValue)).GetValueOrDefault();
            }

            internal bool
                IsNodePlaylist(
                    Playlist p)
            {
                return p != null &&
                       (p.Name?.Equals(
                           node
                               .BackendValue)).GetValueOrDefault();
            }

            /// <summary>
            /// Deferred game population for later loads; without restoreSelection it also resets
            /// the details pane to an empty view model.
            /// </summary>
            internal void
                PopulateNode()
            {
                _Load.sideBar.PopulateGames(
                    _Load.restoreSelection,
                    _Load.restoreSelection &&
                    _Load.sideBar
                        .restoreGameScrollPosition,
                    node,
                    null,
                    _Load.m_ForceNewModel);
                if (!_Load.restoreSelection)
                {
                    App.MainViewModel
                            .GameDetailsViewModel =
                        new GameDetailsViewModel(null);
                }
            }

            /// <summary>
            /// Selects the node in the tree when it is not already the tree's selected item, or
            /// when there is no tree view yet, and then reapplies the saved scroll offset if the
            /// selection is being restored.
            /// </summary>
            internal void ShowNodeInTree()
            {
                if (_Load.sideBar.
                        treeView == null ||
                    !ReferenceEquals(
                        _Load.sideBar
                                         .
                            treeView
                            .SelectedItem,
                        node))
                {
                    _Load.sideBar
                                     .SelectTreeNode(
                                         node);
                    // The offset is restored again because selecting a node in the tree can scroll
                    // it away from the position saved before the reload.
                    if (_Load.restoreSelection)
                    {
                        _Load.sideBar
                            .RestoreTreeScrollOffset(
                                m_ScrollOffset);
                    }
                }
            }
        }

        private sealed partial class vd
        {
            public SideBarViewModel errorFactory;
            public string _PublisherFactory;
            public string m_FacadeFactory;
            public System.Action _ServiceFactory;
            public System.Action _ThreadFactory;
            public System.Action adapterFactory;
            public System.Action m_CustomerFactory;
        }
    }
}
