/*
 * Flips the sidebar-icons flag and, if a sidebar view model exists, has it refresh icon
 * visibility.
 */
using Unbroken.ValtaLor.Windows.Desktop;

namespace ValtaLor.Pages
{
    class SidebarIconsToggle
    {
        public static void ToggleSidebarIcons()
        {
            App.MainViewModel.ShowSidebarIcons = !App.MainViewModel.ShowSidebarIcons;
            App.MainViewModel.SideBarViewModel?.RefreshIconVisibility();
        }
    }
}
