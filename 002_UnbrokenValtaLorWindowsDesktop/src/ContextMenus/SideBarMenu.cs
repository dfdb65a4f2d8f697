using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The side bar's menu: add to or delete the selected list entry (a platform, category or playlist).</summary>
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
                if (!string.IsNullOrEmpty(value))
                    MenuItems.Add(menu, Strings.LabelDelete, () => new SidebarDeleteMenuAction(type, value).OnSelect());
                return menu;
            }
        }
    }
}
