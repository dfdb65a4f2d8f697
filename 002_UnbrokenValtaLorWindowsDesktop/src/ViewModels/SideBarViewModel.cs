/*
 * Drives the game-library sidebar. It picks a list type (a built-in filter type or a custom field
 * name) and loads that list's nodes. When a node is chosen, it filters the games and hands them to
 * the main window's content view model. Most display properties re-read settings on every get, so
 * callers refresh them by raising change notifications. Work is mostly queued through
 * Threading.PriorityQueue or Threading.Invoke rather than run inline. PopulateGames keeps
 * overlapping runs apart by stamping a fresh Guid into App.MainViewModel.PopulationInstance and
 * giving up whenever a newer run has replaced it. Search text changes may drop the filter cache,
 * then queue a search-driven repopulation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Restores the saved sidebar field when it is still offered, otherwise falls back to
        /// PlatformCategory. Either way, assigning SelectedListTypeItem goes through its setter, so
        /// construction already queues a list load.
        /// </summary>
        public SideBarViewModel()
        {
            // populateLock is readonly, so it can only be assigned here; it is set before the
            // setter below can queue work that reaches PopulateGames.
            populateLock = new object();
            bool flag = false;
            // ListTypeItems builds a new list on each get, so this loop also pulls the current
            // custom field names from DataManager.
            using (System.Collections.Generic.IEnumerator<string> enumerator = this.ListTypeItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    // The double negation reads as equality; string != is ordinal, so a saved
                    // field differing only in case does not match.
                    bool flag2 = !(Root.DataManager.Settings.SideBarField != current);
                    if (flag2)
                    {
                        // selectedListType is still null at this point, so the setter always sees
                        // a change and calls LoadList.
                        this.SelectedListTypeItem = current;
                        flag = true;
                        break;
                    }
                }
            }
            bool flag3 = !flag;
            if (flag3)
            {
                // Reached when the saved field is no longer in the list, for example a custom
                // field that has since disappeared.
                this.SelectedListTypeItem = Unbroken.ValtaLor.Windows.Data.FilterTypes.PlatformCategory;
            }
        }

        /// <summary>
        /// Becomes true when PopulateGames receives a playlist. SearchText reads the backing field
        /// to decide whether to keep the filter cache. Notification is raised only on an actual
        /// change.
        /// </summary>
        public bool FiltersApplied
        {
            get
            {
                return filtersApplied;
            }
            private set
            {
                bool flag = this.filtersApplied == value;
                if (!flag)
                {
                    this.filtersApplied = value;
                    base.NotifyOfPropertyChange(() => this.FiltersApplied);
                }
            }
        }

        public string FilterLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelFilter;
            }
        }

        public FontFamily FontFamily
        {
            get
            {
                // A new FontFamily is built from the settings font's family name on every get;
                // nothing is cached.
                return new FontFamily(Root.DataManager.Settings.SidebarFont.FontFamily.Name);
            }
        }

        public double FontSize
        {
            get
            {
                // The "pt" suffix makes FontSizeConverter convert points to device-independent
                // pixels at 96/72. For example, Size 9 becomes "9pt", which gives 12.0. The 12.0
                // after ?? applies only if the converter returns null.
                return (double)(new FontSizeConverter().ConvertFrom(Root.DataManager.Settings.SidebarFont.Size.ToString() + "pt") ?? 12.0);
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                bool bold = Root.DataManager.Settings.SidebarFont.Bold;
                FontWeight result;
                if (bold)
                {
                    result = FontWeights.Bold;
                }
                else
                {
                    result = FontWeights.Normal;
                }
                return result;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                bool italic = Root.DataManager.Settings.SidebarFont.Italic;
                FontStyle result;
                if (italic)
                {
                    result = FontStyles.Italic;
                }
                else
                {
                    result = FontStyles.Normal;
                }
                return result;
            }
        }

        /// <summary>
        /// The three count-related visibilities split the settings into cases. ShowSidebarCounts
        /// with right alignment shows RightCount and ValueWithoutCount. ShowSidebarCounts without
        /// right alignment shows only ValueWithCount. Counts off shows only ValueWithoutCount.
        /// Hidden, not Collapsed, is used, so hidden elements still take layout space.
        /// </summary>
        public Visibility RightCountVisibility
        {
            get
            {
                bool flag = Root.DataManager.Settings.ShowSidebarCounts && Root.DataManager.Settings.AlignSidebarCountsRight;
                Visibility result;
                if (flag)
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Hidden;
                }
                return result;
            }
        }

        public Visibility ValueWithCountVisibility
        {
            get
            {
                bool flag = Root.DataManager.Settings.ShowSidebarCounts && !Root.DataManager.Settings.AlignSidebarCountsRight;
                Visibility result;
                if (flag)
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Hidden;
                }
                return result;
            }
        }

        public Visibility ValueWithoutCountVisibility
        {
            get
            {
                // This is the exact logical complement of ValueWithCountVisibility, so exactly one
                // of the two value presentations is visible at a time.
                bool flag = !Root.DataManager.Settings.ShowSidebarCounts || Root.DataManager.Settings.AlignSidebarCountsRight;
                Visibility result;
                if (flag)
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Hidden;
                }
                return result;
            }
        }

        /// <summary>
        /// Visible only when sidebar icons are switched on and the current list type is Platform,
        /// PlatformCategory or Playlists; every other list type hides icons. Raised when the list
        /// type changes through SelectedListTypeItem or PopulateValues.
        /// </summary>
        public Visibility IconVisibility
        {
            get
            {
                bool showSidebarIcons = App.MainViewModel.ShowSidebarIcons;
                Visibility result;
                if (showSidebarIcons)
                {
                    bool flag = this.selectedListType != Unbroken.ValtaLor.Windows.Data.FilterTypes.Platform && this.selectedListType != Unbroken.ValtaLor.Windows.Data.FilterTypes.PlatformCategory && this.selectedListType != Unbroken.ValtaLor.Windows.Data.FilterTypes.Playlists;
                    if (flag)
                    {
                        result = Visibility.Hidden;
                    }
                    else
                    {
                        bool showSidebarIcons2 = App.MainViewModel.ShowSidebarIcons;
                        if (showSidebarIcons2)
                        {
                            result = Visibility.Visible;
                        }
                        else
                        {
                            result = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    result = Visibility.Hidden;
                }
                return result;
            }
        }

        public string SearchLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelSearch;
            }
        }

        /// <summary>
        /// Raises no change notification. Repopulate and PopulateGames set it true, and only a
        /// PopulateGames run that reaches the end sets it back to false. A run abandoned early
        /// leaves it true until a later run completes.
        /// </summary>
        public bool Populating
        {
            get
            {
                return this.populating;
            }
            private set
            {
                this.populating = value;
            }
        }

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public ScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                return this.scrollBarVisibility;
            }
            set
            {
                bool flag = value == this.scrollBarVisibility;
                if (!flag)
                {
                    this.scrollBarVisibility = value;
                    base.NotifyOfPropertyChange(() => this.ScrollBarVisibility);
                }
            }
        }

        /// <summary>
        /// Same change-only notification as ScrollBarVisibility.
        /// </summary>
        public int TreeViewToggleButtonWidth
        {
            get
            {
                return this.treeViewToggleButtonWidth;
            }
            set
            {
                bool flag = value == this.treeViewToggleButtonWidth;
                if (!flag)
                {
                    this.treeViewToggleButtonWidth = value;
                    base.NotifyOfPropertyChange(() => this.TreeViewToggleButtonWidth);
                }
            }
        }

        /// <summary>
        /// Read-only to callers. The backing field is assigned inside PopulateGames under
        /// populateLock.
        /// </summary>
        public NodeList.Node SelectedNode
        {
            get
            {
                return this.selectedNode;
            }
        }

        /// <summary>
        /// Combines the built-in filter types with DataManager's custom field names and sorts them
        /// with the default culture-aware comparer. As a result, custom fields interleave
        /// alphabetically with the built-ins. A custom field sharing a built-in's name appears
        /// twice. Each get returns a new BindableCollection instance.
        /// </summary>
        public BindableCollection<string> ListTypeItems
        {
            get
            {
                List<string> list = new List<string>
                {
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Complete,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.DateAdded,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.DateModified,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Developer,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Favorite,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Genre,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Installed,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.ValtaLorId,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.MameHighScoreSupport,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.MaxPlayers,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Platform,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.PlatformCategory,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Playlists,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.PlayMode,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Portable,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Publisher,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Rating,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Region,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.ReleaseDate,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.ReleaseType,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Series,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Source,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.StarRating,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.Status,
                    Unbroken.ValtaLor.Windows.Data.FilterTypes.MissingMedia
                };
                list.AddRange(Root.DataManager.GetAllCustomFieldNames());
                list.Sort();
                return new BindableCollection<string>(list);
            }
        }

        /// <summary>
        /// Changing the list type resets nodeSelected, updates the icon visibility, and queues a
        /// load that keeps neither the game selections nor the scroll position. Assigning the
        /// current value does nothing.
        /// </summary>
        public string SelectedListTypeItem
        {
            get
            {
                return this.selectedListType;
            }
            set
            {
                bool flag = this.selectedListType == value;
                if (!flag)
                {
                    // With nodeSelected false, OnSelectedItemChanged no longer ignores events
                    // whose OldValue is null, so the first selection in the new list gets through.
                    this.nodeSelected = false;
                    this.selectedListType = value;
                    base.NotifyOfPropertyChange(() => this.SelectedListTypeItem);
                    base.NotifyOfPropertyChange(() => this.IconVisibility);
                    this.LoadList(false, false, value, false);
                }
            }
        }

        /// <summary>
        /// This and the next two properties return null while no node has been selected yet.
        /// </summary>
        public string SelectedFilterType
        {
            get
            {
                return this.selectedNode?.FilterType;
            }
        }

        public string SelectedFilterValue
        {
            get
            {
                return this.selectedNode?.BackendValue;
            }
        }

        public string SelectedFilterValueId
        {
            get
            {
                return this.selectedNode?.UniqueId;
            }
        }

        /// <summary>
        /// The setter notifies on every assignment, even when the same sequence is assigned again.
        /// </summary>
        public IEnumerable<NodeList.Node> Nodes
        {
            get
            {
                return this.nodes;
            }
            set
            {
                this.nodes = value;
                base.NotifyOfPropertyChange(() => this.Nodes);
            }
        }

        /// <summary>
        /// Any non-empty text shows the clear button, including text that is only whitespace.
        /// </summary>
        public Visibility SearchClearVisibility
        {
            get
            {
                bool flag = !string.IsNullOrEmpty(this.searchText);
                Visibility result;
                if (flag)
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Hidden;
                }
                return result;
            }
        }

        /// <summary>
        /// Setting a new value updates the clear button, may discard the filter cache, and queues
        /// PopulateFromSearch instead of filtering inline, so the setter returns at once. The
        /// comparison is ordinal, and null versus empty counts as a change.
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                bool flag = this.searchText != value;
                if (flag)
                {
                    this.searchText = value;
                    base.NotifyOfPropertyChange(() => this.SearchText);
                    base.NotifyOfPropertyChange(() => this.SearchClearVisibility);
                    // The cache survives only while filters are applied and
                    // resetFilterCacheOnSearch is false. In every other case the next search
                    // starts without cached filter data.
                    bool flag2 = !this.filtersApplied || this.resetFilterCacheOnSearch;
                    if (flag2)
                    {
                        this.filterCache = null;
                    }
                    Threading.PriorityQueue(new Action(this.PopulateFromSearch));
                }
            }
        }

        public bool IsUsingAdvancedSearch
        {
            get
            {
                // Advanced search is the inverse of the UseOldSearchSyntax setting.
                return !Root.DataManager.Settings.UseOldSearchSyntax;
            }
        }

        /// <summary>
        /// This and the following label properties return null under the old search syntax, which
        /// leaves their bound text empty.
        /// </summary>
        public string StartTypingToSearchLabel
        {
            get
            {
                string result;
                if (this.IsUsingAdvancedSearch)
                {
                    result = Unbroken.ValtaLor.Properties.Strings.LabelStartTypingToSearchByTitle;
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }

        public string AdvancedSearchOptionsLabel
        {
            get
            {
                string result;
                if (this.IsUsingAdvancedSearch)
                {
                    result = Unbroken.ValtaLor.Properties.Strings.LabelAdvancedSearchOptions;
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }

        public string AdvancedSearchOptionsListLabel
        {
            get
            {
                string result;
                if (this.IsUsingAdvancedSearch)
                {
                    result = Unbroken.ValtaLor.Properties.Strings.LabelAdvancedSearchOptionsListv3;
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }

        public string AdvancedSearchOptionsExampleLabel
        {
            get
            {
                string result;
                if (this.IsUsingAdvancedSearch)
                {
                    result = Unbroken.ValtaLor.Properties.Strings.LabelAdvancedSearchOptionsExample;
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// A new ActionCommand wrapping OpenAdvancedSearchHelp is created on every get.
        /// </summary>
        public ICommand AdvancedSearchHelpCommand
        {
            get
            {
                return new ActionCommand(new Action(OpenAdvancedSearchHelp));
            }
        }

        /// <summary>
        /// Marks population as running, invokes BeginRepopulate at Input priority, then queues a
        /// reload of the current list type. A game id is kept only when it is non-empty, so passing
        /// null or "" leaves any earlier pending id in place. PopulateGames consumes the pending id
        /// once.
        /// </summary>
        public void Repopulate(bool keepSelections, bool keepGamesScrollPosition, string gameIdToSelect = null, bool forceNewModel = false)
        {
            this.Populating = true;
            Threading.Invoke(new Action(this.BeginRepopulate), DispatcherPriority.Input);
            bool flag = !string.IsNullOrEmpty(gameIdToSelect);
            if (flag)
            {
                this.pendingGameIdToSelect = gameIdToSelect;
            }
            this.LoadList(keepSelections, keepGamesScrollPosition, this.SelectedListTypeItem, forceNewModel);
        }

        /// <summary>
        /// Filters the games for a node and pushes them into a list or box content view model,
        /// returning the filtered list or null when abandoned. Each call writes a new Guid to
        /// PopulationInstance before taking the lock. Suppose run A holds the lock and run B writes
        /// its Guid and waits. At A's next check the Guid differs, so A returns null and frees the
        /// lock, and B continues.
        /// </summary>
        private List<Game> PopulateGames(bool keepSelections, bool keepScrollPosition, NodeList.Node node, Playlist playlist = null, bool forceNewModel = false)
        {
            this.Populating = true;
            // Content hit testing stays off while populating. It is re-enabled here only when the
            // existing content model is reused. When the model is replaced, the new instance is
            // assigned instead.
            Threading.Invoke(new Action(this.DisableContentHitTest), DispatcherPriority.Input);
            List<string> selectedGameIds;
            double scrollPosition;
            if (!keepSelections)
            {
                selectedGameIds = null;
            }
            else
            {
                ContentViewModelBase contentViewModel = App.MainViewModel.ContentViewModel;
                // The ids of the current content's selected games, or null when there is no
                // content view model or no selection collection.
                selectedGameIds = ((contentViewModel != null) ? contentViewModel.SelectedItems : null)?.Select((ItemViewModelBase i) => i.Game.Id).ToList<string>();
            }
            List<string> list = selectedGameIds;
            if (!keepScrollPosition)
            {
                scrollPosition = 0.0;
            }
            else
            {
                ContentViewModelBase contentViewModel2 = App.MainViewModel.ContentViewModel;
                // Falls back to the top, 0.0, when there is no content view model to ask.
                scrollPosition = ((contentViewModel2 != null) ? contentViewModel2.GetScrollPosition() : 0.0);
            }
            double value = scrollPosition;
            Guid guid = Guid.NewGuid();
            App.MainViewModel.PopulationInstance = guid;
            checked
            {
                List<Game> result;
                lock (this.populateLock)
                {
                    bool flag = App.MainViewModel.PopulationInstance != guid;
                    if (flag)
                    {
                        result = null;
                    }
                    else
                    {
                        // A null node keeps the previous selectedNode, so repopulation re-filters
                        // whatever is already selected.
                        bool flag2 = node != null;
                        if (flag2)
                        {
                            this.selectedNode = node;
                        }
                        base.NotifyOfPropertyChange(() => this.SelectedNode);
                        bool flag3 = App.MainViewModel.PopulationInstance != guid;
                        if (flag3)
                        {
                            result = null;
                        }
                        else
                        {
                            // With no node passed and none selected before, nothing can be
                            // filtered.
                            bool flag4 = this.selectedNode == null;
                            if (flag4)
                            {
                                result = null;
                            }
                            else
                            {
                                bool flag5 = App.MainViewModel.PopulationInstance != guid;
                                if (flag5)
                                {
                                    result = null;
                                }
                                else
                                {
                                    // A passed playlist is stored in filterPlaylist and stays
                                    // there, so later calls without a playlist still filter by it.
                                    bool flag6 = playlist != null;
                                    if (flag6)
                                    {
                                        this.filterPlaylist = playlist;
                                        this.FiltersApplied = true;
                                    }
                                    // The result is materialised once, so the count, the image
                                    // cache and Populate all see the same list.
                                    List<Game> list2 = this.GetFilteredGames(this.selectedNode.FilterType, this.selectedNode.BackendValue, this.SearchText, this.filterPlaylist, this.selectedNode.UniqueId).ToList<Game>();
                                    // Counts are updated only for an explicitly passed node with
                                    // no search text and no playlist filter. Node counts therefore
                                    // reflect the unfiltered value; for example, 42 matching games
                                    // set Count to 42.
                                    bool flag7 = node != null && string.IsNullOrWhiteSpace(this.searchText) && this.filterPlaylist == null;
                                    if (flag7)
                                    {
                                        node.Count = new int?(list2.Count);
                                    }
                                    string text = null;
                                    string text2 = null;
                                    // The Platform, Playlists and PlatformCategory branches all
                                    // skip empty values and the sidebar's none and exists
                                    // placeholder texts. Each branch reports the value to
                                    // LedBlinky.ListChange and takes an image type from the
                                    // matching record when one is found.
                                    bool flag8 = this.selectedNode.FilterType == Unbroken.ValtaLor.Windows.Data.FilterTypes.Platform && !string.IsNullOrEmpty(this.selectedNode.BackendValue) && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarNoneText && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarExistsText;
                                    if (flag8)
                                    {
                                        LedBlinky.ListChange(this.selectedNode.BackendValue);
                                        Unbroken.ValtaLor.Data.PlatformBase platformBase;
                                        bool flag9 = ((Unbroken.ValtaLor.Data.DataManagerBase)Root.DataManager).Platforms.TryGetValue(this.selectedNode.BackendValue, out platformBase) && !string.IsNullOrEmpty(platformBase.ImageType);
                                        if (flag9)
                                        {
                                            text = platformBase.ImageType;
                                        }
                                    }
                                    else
                                    {
                                        // Playlists are looked up by name, and the first match
                                        // wins. A playlist also supplies its SortBy, which is
                                        // passed on to Populate.
                                        bool flag10 = this.selectedNode.FilterType == Unbroken.ValtaLor.Windows.Data.FilterTypes.Playlists && !string.IsNullOrEmpty(this.selectedNode.BackendValue) && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarNoneText && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarExistsText;
                                        if (flag10)
                                        {
                                            LedBlinky.ListChange(this.selectedNode.BackendValue);
                                            Playlist val = Root.DataManager.Playlists.Values.FirstOrDefault((Playlist p) => p.Name == this.selectedNode.BackendValue);
                                            text = val?.ImageType;
                                            text2 = val?.SortBy;
                                        }
                                        else
                                        {
                                            bool flag11 = this.selectedNode.FilterType == Unbroken.ValtaLor.Windows.Data.FilterTypes.PlatformCategory && !string.IsNullOrEmpty(this.selectedNode.BackendValue) && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarNoneText && this.selectedNode.BackendValue != Root.DataManager.Settings.SidebarExistsText;
                                            if (flag11)
                                            {
                                                LedBlinky.ListChange(this.selectedNode.BackendValue);
                                                PlatformCategory platformCategory;
                                                bool flag12 = Root.DataManager.PlatformCategories.TryGetValue(this.selectedNode.BackendValue, out platformCategory);
                                                if (flag12)
                                                {
                                                    text = platformCategory.ImageType;
                                                }
                                            }
                                            else
                                            {
                                                // Any other list type, or a placeholder value,
                                                // reports null to LedBlinky.
                                                LedBlinky.ListChange(null);
                                            }
                                        }
                                    }
                                    // Without a specific image type, the default image group is
                                    // used. If that is empty too, the check below leaves
                                    // ImageGroup unchanged.
                                    bool flag13 = string.IsNullOrEmpty(text);
                                    if (flag13)
                                    {
                                        text = Root.DataManager.Settings.DefaultImageGroup;
                                    }
                                    // A sort of "Default" is treated as no override.
                                    bool flag14 = text2 == "Default";
                                    if (flag14)
                                    {
                                        text2 = null;
                                    }
                                    bool flag15 = !string.IsNullOrEmpty(text);
                                    if (flag15)
                                    {
                                        App.MainViewModel.ImageGroup = text;
                                    }
                                    bool flag16 = App.MainViewModel.PopulationInstance != guid;
                                    if (flag16)
                                    {
                                        result = null;
                                    }
                                    else
                                    {
                                        // Box images are queued only for the box view, before the
                                        // content model is chosen.
                                        bool flag17 = !App.MainViewModel.ListView;
                                        if (flag17)
                                        {
                                            BoxImageCache.Queue(list2);
                                        }
                                        ContentViewModelBase contentViewModelBase;
                                        bool flag18 = App.MainViewModel.ListView;
                                        if (flag18)
                                        {
                                            // The list view reuses the current
                                            // ListContentViewModel only when not forced and the
                                            // main view model is loaded. Otherwise a new one is
                                            // built.
                                            bool flag19 = !forceNewModel;
                                            bool flag20;
                                            if (flag19)
                                            {
                                                flag20 = (App.MainViewModel?.IsLoaded == true && App.MainViewModel.ContentViewModel is ListContentViewModel);
                                            }
                                            else
                                            {
                                                flag20 = false;
                                            }
                                            if (flag20)
                                            {
                                                contentViewModelBase = App.MainViewModel.ContentViewModel;
                                            }
                                            else
                                            {
                                                contentViewModelBase = new ListContentViewModel(App.MainViewModel.ShowScrollBar, !App.MainViewModel.ShowSideBar);
                                            }
                                        }
                                        else
                                        {
                                            // The box view reuses the current
                                            // BoxesContentViewModel unless forced; IsLoaded is not
                                            // consulted here.
                                            bool flag21 = forceNewModel || !(App.MainViewModel.ContentViewModel is BoxesContentViewModel);
                                            if (flag21)
                                            {
                                                contentViewModelBase = new BoxesContentViewModel(App.MainViewModel.ShowScrollBar, !App.MainViewModel.ShowSideBar, App.MainViewModel.ControlsViewModel.TextEnabled ? Visibility.Visible : Visibility.Hidden);
                                            }
                                            else
                                            {
                                                contentViewModelBase = App.MainViewModel.ContentViewModel;
                                            }
                                        }
                                        // A pending game id replaces the captured selections and
                                        // resets the scroll to the top. It is cleared immediately,
                                        // so it applies to one population only.
                                        bool flag22 = !string.IsNullOrEmpty(this.pendingGameIdToSelect);
                                        if (flag22)
                                        {
                                            list = new List<string>
                                            {
                                                this.pendingGameIdToSelect
                                            };
                                            this.pendingGameIdToSelect = null;
                                            value = 0.0;
                                        }
                                        ItemViewModelBase.ClearImages();
                                        // The All value is titled with the all-games label. Any
                                        // other value uses LabelColonPair, formatted in the
                                        // current culture with the filter type and value.
                                        contentViewModelBase.Populate(list2, (this.selectedNode.BackendValue == Root.DataManager.Settings.SidebarAllText) ? Unbroken.ValtaLor.Properties.Strings.LabelAllGames : string.Format(CultureInfo.CurrentCulture, Unbroken.ValtaLor.Properties.Strings.LabelColonPair, new object[]
                                        {
                                            this.selectedNode.FilterType,
                                            this.selectedNode.BackendValue
                                        }), guid, list, value, text2);
                                        // Assigning a new model swaps the view; reusing the
                                        // existing one only needs hit testing turned back on.
                                        bool flag23 = contentViewModelBase != App.MainViewModel.ContentViewModel;
                                        if (flag23)
                                        {
                                            App.MainViewModel.ContentViewModel = contentViewModelBase;
                                        }
                                        else
                                        {
                                            Threading.Invoke(new Action(this.EnableContentHitTest), DispatcherPriority.Input);
                                        }
                                        this.Populating = false;
                                        result = list2;
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Ignores selection changes that leave the item unchanged. It also ignores, after a node
        /// has already been selected, events whose OldValue is null. Items that are not
        /// NodeList.Node are ignored too.
        /// </summary>
        public void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> eventArgs)
        {
            bool flag = !(this.nodeSelected && eventArgs.OldValue == null) && eventArgs.OldValue != eventArgs.NewValue;
            if (flag)
            {
                NodeList.Node node = eventArgs.NewValue as NodeList.Node;
                bool flag2 = node == null;
                if (!flag2)
                {
                    this.SelectNode(node);
                }
            }
        }

        /// <summary>
        /// Selects the node matching the value, falling back to the first node when there is no
        /// match. When the node list is empty the result is null, and SelectNode is still called
        /// with it.
        /// </summary>
        private void SelectValue(string value)
        {
            NodeList.Node node = NodeList.GetByValue(this.nodes, value);
            bool flag2 = node == null;
            if (flag2)
            {
                node = this.nodes.FirstOrDefault<NodeList.Node>();
            }
            bool flag3 = node != null;
            if (flag3)
            {
                node.Selected = true;
            }
            this.SelectNode(node);
            bool flag4 = this.treeView != null;
            if (flag4)
            {
                TreeViewHelper.GetTreeViewItem(this.treeView, node);
            }
        }

        /// <summary>
        /// Does nothing until sideBarLoaded is set. Each call stores a fresh Guid in
        /// selectionInstance and gives the same Guid to its queued ApplySelectedNode, pairing every
        /// queued call with the value that was current when it was queued.
        /// </summary>
        private void SelectNode(NodeList.Node node)
        {
            bool sideBarLoaded = this.sideBarLoaded;
            if (sideBarLoaded)
            {
                this.nodeSelected = true;
                Guid guid = Guid.NewGuid();
                this.selectionInstance = guid;
                // The game-details view model is captured now, at selection time, rather than when
                // the queued action runs.
                var gameDetailsViewModel = App.MainViewModel.GameDetailsViewModel;
                Threading.PriorityQueue(new Action(() => this.ApplySelectedNode(node, guid, gameDetailsViewModel)));
            }
        }

        /// <summary>
        /// The wait cursor spans only the synchronous Invoke of OpenMenu at Input priority.
        /// </summary>
        public void ShowMenu(UIElement placementTarget, PlacementMode placement, Rect placementRectangle, bool cacheOnly = false)
        {
            using (new WaitCursor())
            {
                Threading.Invoke(new Action(() => this.OpenMenu(placementTarget, placement, placementRectangle, cacheOnly)), DispatcherPriority.Input);
            }
        }

        public void Menu()
        {
            // Opens the menu at a fixed 30,37 offset relative to the menu button.
            this.ShowMenu(this.menuButton, PlacementMode.Relative, new Rect(30.0, 37.0, 0.0, 0.0), false);
        }

        public void SearchClear()
        {
            // Goes through the SearchText setter, so clearing runs the same cache and repopulation
            // logic; clearing text that is already empty does nothing.
            this.SearchText = string.Empty;
        }

        /// <summary>
        /// The scroll-restore request is stored in a field rather than passed along; the selection
        /// flag, list type and force flag travel to the queued SetList call.
        /// </summary>
        private void LoadList(bool requireSelectionRestore, bool requireGameScrollRestore, string listType, bool forceNewModel = false)
        {
            this.restoreGameScrollPosition = requireGameScrollRestore;
            Threading.PriorityQueue(new Action(() => this.SetList(requireSelectionRestore, listType, forceNewModel)));
        }

        /// <summary>
        /// A different list type is written to the field directly, bypassing the
        /// SelectedListTypeItem setter. That skips LoadList and leaves nodeSelected as it was. The
        /// type's values are then populated in a queued call. For the current type, the value is
        /// selected immediately instead.
        /// </summary>
        public void PopulateValues(string listType, string listValue)
        {
            bool flag = this.selectedListType != listType;
            if (flag)
            {
                this.selectedListType = listType;
                base.NotifyOfPropertyChange(() => this.SelectedListTypeItem);
                base.NotifyOfPropertyChange(() => this.IconVisibility);
                Threading.PriorityQueue(new Action(() => this.RunPopulateValues(listType, listValue)));
            }
            else
            {
                this.SelectValue(listValue);
            }
        }

        private string searchText;

        private string selectedListType;

        /// <summary>
        /// Set by Repopulate, consumed and cleared by PopulateGames.
        /// </summary>
        private string pendingGameIdToSelect;

        private IEnumerable<NodeList.Node> nodes;

        private int treeViewToggleButtonWidth;

        private NodeList.Node selectedNode;

        /// <summary>
        /// Serialises the body of PopulateGames.
        /// </summary>
        private readonly object populateLock;

        /// <summary>
        /// When true, every search-text change discards filterCache even while filters are applied.
        /// </summary>
        private bool resetFilterCacheOnSearch;

        private bool filtersApplied;

        /// <summary>
        /// Gates SelectNode; selections made before this is set are dropped.
        /// </summary>
        private bool sideBarLoaded;

        private TreeView treeView;

        private ScrollBarVisibility scrollBarVisibility;

        private Button searchButton;

        private Button menuButton;

        private bool restoreGameScrollPosition;

        private TextBox searchTextBox;

        private bool contentLoaded;

        /// <summary>
        /// Persists across PopulateGames calls once set, and is passed to GetFilteredGames on every
        /// run.
        /// </summary>
        private Playlist filterPlaylist;

        /// <summary>
        /// Nested concurrent dictionaries keyed by string; SearchText sets the field to null to
        /// discard it.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, object>> filterCache;

        private Guid filterMenuInstance;

        /// <summary>
        /// Holds the Guid of the most recent SelectNode call.
        /// </summary>
        private Guid selectionInstance;

        /// <summary>
        /// Set by SelectNode and cleared when the list type changes; consulted by
        /// OnSelectedItemChanged.
        /// </summary>
        private bool nodeSelected;

        private bool populating;
    }
}
