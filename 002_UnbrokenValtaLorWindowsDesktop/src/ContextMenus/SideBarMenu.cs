using System.Windows.Controls;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>
    /// The side bar's entry menu: in the platform and category lists add a platform, category or playlist, in the playlists list a
    /// playlist; edit or delete the selected platform, category or playlist; for a platform, scan for its added or removed ROMs,
    /// audit it and create its missing arcade playlists.
    /// </summary>
    public static class SideBarMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                var sideBar = App.MainViewModel?.SideBarViewModel;
                var type = sideBar?.SelectedFilterType;
                var value = sideBar?.SelectedFilterValue;
                var listType = sideBar?.SelectedListTypeItem;
                if (listType == FilterTypes.Playlists)
                    MenuItems.Add(menu, Strings.LabelAdd, () => new SidebarAddMenuAction(listType, FilterTypes.Playlists, null).OnSelect());
                else if (listType == FilterTypes.Platform || listType == FilterTypes.PlatformCategory)
                {
                    // a new entry goes under the selected category; a new playlist also under the selected platform
                    IPlatform category = type == FilterTypes.PlatformCategory && value != null && Root.DataManager.PlatformCategories.TryGetValue(value, out var c) ? c : null;
                    var playlistParent = category ?? (type == FilterTypes.Platform ? Root.DataManager.GetPlatform(value) : null);
                    var add = new ContextMenu();
                    MenuItems.Add(add, Strings.LabelPlatform, () => new SidebarAddMenuAction(listType, FilterTypes.Platform, category).OnSelect());
                    MenuItems.Add(add, Strings.LabelCategory, () => new SidebarAddMenuAction(listType, FilterTypes.PlatformCategory, category).OnSelect());
                    MenuItems.Add(add, Strings.LabelPlaylist, () => new SidebarAddMenuAction(listType, FilterTypes.Playlists, playlistParent).OnSelect());
                    menu.Items.Add(HamburgerMenu.Submenu(Strings.LabelAdd, add));
                }

                if (string.IsNullOrEmpty(value) || sideBar.SelectedNode?.IsAll == true
                    || (type != FilterTypes.Platform && type != FilterTypes.PlatformCategory && type != FilterTypes.Playlists))
                    return menu;

                MenuItems.Add(menu, Strings.LabelEditEllipsis, () => new SidebarEditMenuAction(type, value).OnSelect());
                MenuItems.Add(menu, Strings.LabelDelete, () => new SidebarDeleteMenuAction(type, value).OnSelect());
                if (type != FilterTypes.Platform)
                    return menu;

                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelScanForAddedRoms, () => new ScanForAddedRomsForPlatformMenuAction(value).OnSelect());
                MenuItems.Add(menu, Strings.LabelScanForRemovedRoms, () => new ScanForRemovedRomsForPlatformMenuAction(value).OnSelect());
                MenuItems.Add(menu, Strings.LabelAuditEllipsis, () => new AuditMenuAction(value).OnSelect());
                MenuItems.Add(menu, Strings.LabelCreateMissingArcadePlaylistsEllipsis, () => CreateMissingArcadePlaylistsMenuAction.Go(value));
                return menu;
            }
        }
    }
}
