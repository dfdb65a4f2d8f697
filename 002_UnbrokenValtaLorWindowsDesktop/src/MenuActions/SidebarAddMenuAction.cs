/*
 * Offers a sidebar add command that opens one of three editor dialogs, chosen by the stored list
 * type and sub list type. When the dialog is confirmed, it saves the data manager and repopulates
 * the sidebar. The constructor only captures the two type strings and the parent, and all the work
 * happens in OnSelect. Each dialog is shown inside a callback passed to Threading.Invoke, and that
 * call is itself handed to Threading.PriorityQueue, so the dialog opens from the queued work
 * rather than directly within OnSelect.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    using Caliburn.Micro;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Plugins.Data;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
    using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

    /// <summary>
    /// Sidebar add menu item
    /// </summary>
    public class SidebarAddMenuAction : MenuActionBase
    {
        /// <summary>
        /// The top-level list the menu was opened on, compared with FilterTypes.Playlists, Platform
        /// and PlatformCategory to choose a branch; any other value makes OnSelect do nothing.
        /// </summary>
        private readonly string listType;
        /// <summary>
        /// The kind of item to create under a platform or category list; it is ignored when
        /// listType is Playlists.
        /// </summary>
        private readonly string filterValueType;
        /// <summary>
        /// Passed to each editor view model as the parent of the new playlist, category or
        /// platform.
        /// </summary>
        private readonly IPlatform parent;

        /// <summary>
        /// Add menu item
        /// </summary>
        /// <param name="listType">List type: platform, playlists</param>
        /// <param name="filterValueType">Sub list type: playlists, category, platform</param>
        /// <param name="parent">Parent of new item</param>
        public SidebarAddMenuAction(string listType, string filterValueType, IPlatform parent)
        {
            this.listType = listType;
            this.filterValueType = filterValueType;
            this.parent = parent;
        }

        /// <inheritdoc />
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (this.listType == FilterTypes.Playlists)
                {
                    var vm = new AddEditPlaylistViewModel(this.parent);
                    Threading.PriorityQueue(() =>
                    {
                        Threading.Invoke(
                            () =>
                            {
                                // ShowDialog returns a nullable bool, and GetValueOrDefault treats
                                // null like false, so only an explicit true stores the result and
                                // refreshes the sidebar.
                                if (new WindowManager().ShowDialog(vm).GetValueOrDefault())
                                {
                                    // GetOrAdd keyed by PlaylistId keeps any entry already stored
                                    // under that id, so the dialog's playlist is inserted only
                                    // when the id is new.
                                    Root.DataManager.Playlists.GetOrAdd(vm.Playlist.PlaylistId, s => vm.Playlist);
                                    Root.DataManager.Save();

                                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                                }
                            });
                    });

                    return;
                }

                // Platform and PlatformCategory lists share the same sub type dispatch, and its
                // playlist branch repeats the top-level playlist branch.
                if (this.listType == FilterTypes.Platform || this.listType == FilterTypes.PlatformCategory)
                {
                    if (this.filterValueType == FilterTypes.Playlists)
                    {
                        var vm = new AddEditPlaylistViewModel(this.parent);
                        Threading.PriorityQueue(() =>
                        {
                            Threading.Invoke(() =>
                            {
                                if (new WindowManager().ShowDialog(vm).GetValueOrDefault())
                                {
                                    Root.DataManager.Playlists.GetOrAdd(vm.Playlist.PlaylistId, s => vm.Playlist);
                                    Root.DataManager.Save();

                                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                                }
                            });
                        });

                        return;
                    }

                    if (this.filterValueType == FilterTypes.PlatformCategory)
                    {
                        Threading.PriorityQueue(() => Threading.Invoke(
                            () =>
                            {
                                // Unlike in the playlist branches, the view model is created
                                // inside the queued callback, with null as the first argument and
                                // the captured parent.
                                var form = new AddEditPlatformCategoryViewModel(
                                    null,
                                    this.parent);

                                if (new WindowManager().ShowDialog(form).GetValueOrDefault())
                                {
                                    // Categories are keyed by Name, so a name that is already
                                    // present keeps its existing category.
                                    Root.DataManager.PlatformCategories.GetOrAdd(form.Category.Name, s => form.Category);
                                    Root.DataManager.Save();

                                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                                }
                            }));

                        return;
                    }

                    // Any other sub type falls through to adding a platform by hand, which first
                    // needs a yes/no confirmation that defaults to No.
                    var confirmAddManually = MessageBoxManager.PromptYesNo(
                        Strings.MessageAddPlatformManually,
                        MessageBoxResult.No);

                    if (confirmAddManually == MessageBoxResult.No)
                    {
                        return;
                    }

                    Threading.PriorityQueue(() => Threading.Invoke(
                        () =>
                        {
                            var form = new AddEditPlatformViewModel(null, this.parent);
                            if (!new WindowManager().ShowDialog(form).GetValueOrDefault())
                            {
                                return;
                            }

                            // Nothing is added to a collection here before Save; the confirmed
                            // dialog result alone decides whether the save and refresh run.
                            Root.DataManager.Save();
                            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                        }));
                }
            }
        }
    }
}
