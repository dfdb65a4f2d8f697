/*
 * Offers a sidebar delete command that, depending on the list type, removes a playlist or a
 * platform category by name, or hands platform deletion to DeletePlatformMenuAction.Go. Playlist
 * and category deletions first ask for confirmation. They then set the DataManager.ParentsChanged
 * and DataManagerBase.PlatformsChanged flags, save the data manager and call Repopulate(false) on
 * the sidebar view model. Category deletion also clears that category from every platform and
 * playlist using it before removing the category record.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    using System.Globalization;
    using System.Linq;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

    /// <summary>
    /// Sidebar delete menu item
    /// </summary>
    public class SidebarDeleteMenuAction : MenuActionBase
    {
        /// <summary>
        /// Holds the constructor's filterValueType; only Playlists, PlatformCategory and Platform
        /// lead to any action.
        /// </summary>
        private readonly string listType;
        /// <summary>
        /// The name of the item to delete, inserted into the warning text and used to find the
        /// item.
        /// </summary>
        private readonly string filterValue;

        /// <summary>
        /// Create sidebar delete menu item
        /// </summary>
        /// <param name="filterValueType">List type: playlists, platform, category</param>
        /// <param name="filterValue">List item to delete</param>
        public SidebarDeleteMenuAction(string filterValueType, string filterValue)
        {
            this.listType = filterValueType;
            this.filterValue = filterValue;
        }

        /// <inheritdoc />
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (this.listType == FilterTypes.Playlists)
                {
                    // The prompt defaults to No, and an answer of No returns before anything
                    // changes.
                    if (MessageBoxManager.PromptYesNo(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.MessageDeletePlaylistWarning,
                                this.filterValue),
                            MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }

                    // The playlist is matched by exact, case-sensitive name, and only the first
                    // match is removed. When nothing matches, the removal is skipped but the
                    // flags, save and refresh below still run.
                    var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(
                        p => p.Name == this.filterValue);

                    if (playlist != null)
                    {
                        Root.DataManager.TryRemovePlaylist(playlist);
                    }

                    DataManager.ParentsChanged = true;
                    DataManagerBase.PlatformsChanged = true;

                    Root.DataManager.Save();
                    App.MainViewModel.SideBarViewModel.Repopulate(false);

                    return;
                }

                if (this.listType == FilterTypes.PlatformCategory)
                {
                    if (MessageBoxManager.PromptYesNo(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.MessageDeleteCategoryWarning,
                                this.filterValue),
                            MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }

                    foreach (var platform in Root.DataManager.Platforms.Values)
                    {
                        // Matching is case-insensitive under the current culture, so with
                        // filterValue "Arcade" a platform whose Category is "ARCADE" is cleared to
                        // an empty string; null or empty categories are skipped.
                        if (!string.IsNullOrEmpty(platform.Category)
                            && platform.Category.Equals(this.filterValue, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            platform.Category = string.Empty;
                        }
                    }

                    foreach (var playlist in Root.DataManager.Playlists.Values)
                    {
                        if (!string.IsNullOrEmpty(playlist.Category)
                            && playlist.Category.Equals(this.filterValue, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            playlist.Category = string.Empty;
                        }
                    }

                    // Unlike the loops above, the category record itself is found with exact,
                    // case-sensitive equality on Name.
                    var category = Root.DataManager.PlatformCategories.Values.FirstOrDefault(
                        def => def.Name == this.filterValue);

                    if (category != null)
                    {
                        Root.DataManager.TryRemovePlatformCategory(category);
                    }

                    DataManagerBase.PlatformsChanged = true;
                    DataManager.ParentsChanged = true;

                    Root.DataManager.Save();
                    App.MainViewModel.SideBarViewModel.Repopulate(false);
                    return;
                }

                if (this.listType == FilterTypes.Platform)
                {
                    // Platform deletion is passed wholly to DeletePlatformMenuAction.Go together
                    // with the main view; this method asks no question and does not save or
                    // repopulate for this case.
                    DeletePlatformMenuAction.Go(this.filterValue, App.MainView);
                }
            }
        }
    }
}
