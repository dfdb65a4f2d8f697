/*
 * Applies a chosen image group to whatever the sidebar currently has selected, saves it, and then
 * rebuilds the sidebar. The image group is fixed when the action is constructed. OnSelect picks
 * one of four targets. A real platform is found by dictionary key, a playlist by scanning for a
 * matching Name, and a platform category by key. Any other selection, including the placeholder
 * sidebar entries, changes the settings-wide default image group.
 */
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImageTypeMenuAction : MenuActionBase
    {
        /// <summary>
        /// Stays fixed for the action's lifetime and is written unchanged to whichever target
        /// OnSelect chooses.
        /// </summary>
        private readonly string _ImageGroup;
        public ImageTypeMenuAction(string imageGroup)
        {
            _ImageGroup = imageGroup;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // The none, exists and all sidebar texts are placeholders, not platform names, so
                // they are excluded. For example, a platform filter whose value equals
                // SidebarAllText skips this branch and lands in the else branch, which changes the
                // global default.
                if (App.MainViewModel.SideBarViewModel.SelectedFilterType == FilterTypes.Platform && !string.IsNullOrEmpty(App.MainViewModel.SideBarViewModel.SelectedFilterValue) && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarNoneText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarExistsText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarAllText)
                {
                    Root.DataManager.ReloadIfNeeded();
                    if (Root.DataManager.Platforms.TryGetValue(App.MainViewModel.SideBarViewModel.SelectedFilterValue, out var platform))
                    {
                        platform.ImageType = _ImageGroup;
                        Root.DataManager.Save(false);
                    }
                    // Assigned even when the lookup fails, so the view switches image group
                    // although nothing is saved for that platform.
                    App.MainViewModel.ImageGroup = _ImageGroup;
                }
                else if (App.MainViewModel.SideBarViewModel.SelectedFilterType == FilterTypes.Playlists && !string.IsNullOrEmpty(App.MainViewModel.SideBarViewModel.SelectedFilterValue) && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarNoneText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarExistsText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarAllText)
                {
                    Root.DataManager.ReloadIfNeeded();
                    // Linear scan by display name; if two playlists share a name, only the first
                    // one found is changed.
                    var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == App.MainViewModel.SideBarViewModel.SelectedFilterValue);
                    if (playlist != null)
                    {
                        playlist.ImageType = _ImageGroup;
                        Root.DataManager.Save(false);
                    }
                    App.MainViewModel.ImageGroup = _ImageGroup;
                }
                else if (App.MainViewModel.SideBarViewModel.SelectedFilterType == FilterTypes.PlatformCategory && !string.IsNullOrEmpty(App.MainViewModel.SideBarViewModel.SelectedFilterValue) && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarNoneText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarExistsText && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root.DataManager.Settings.SidebarAllText)
                {
                    Root.DataManager.ReloadIfNeeded();
                    if (Root.DataManager.PlatformCategories.TryGetValue(App.MainViewModel.SideBarViewModel.SelectedFilterValue, out var platformCategory))
                    {
                        platformCategory.ImageType = _ImageGroup;
                        Root.DataManager.Save(false);
                    }
                    App.MainViewModel.ImageGroup = _ImageGroup;
                }
                else
                {
                    // Unlike the three branches above, this one does not assign
                    // MainViewModel.ImageGroup.
                    Root.DataManager.ReloadIfNeeded();
                    Root.DataManager.Settings.DefaultImageGroup = _ImageGroup;
                    Root.DataManager.Save(false);
                }

                // Runs after every branch, still under the wait cursor.
                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            }
        }
    }
}
