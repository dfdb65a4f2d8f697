using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>
    /// The side bar's entry menu: add an entry; edit or delete the selected one (a platform, category or playlist); for a platform,
    /// scan for its added or removed ROMs, audit it and create its missing arcade playlists.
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
                MenuItems.Add(menu, Strings.LabelAdd, () => new SidebarAddMenuAction(sideBar?.SelectedListTypeItem, type, null).OnSelect());
                if (string.IsNullOrEmpty(value) || sideBar.SelectedNode?.IsAll == true)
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
