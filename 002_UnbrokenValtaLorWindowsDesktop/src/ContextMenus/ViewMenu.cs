using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The View drop-down: side bar, details, zoom, and a random game of those shown to play.</summary>
    public static class ViewMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                MenuItems.Add(menu, Strings.LabelToggleSidebar, ToggleSideBarMenuAction.Go, App.MainViewModel?.ShowSideBar ?? false);
                MenuItems.Add(menu, Strings.LabelGameDetails, ToggleGameDetailsMenuAction.Go, App.MainViewModel?.ShowGameDetails ?? false);
                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelZoomIn, ZoomInMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelZoomOut, ZoomOutMenuAction.Go);
                menu.Items.Add(new Separator());
                menu.Items.Add(new MenuItem { Header = Strings.LabelPlayRandomGame, Command = new PlayRandomGameCommand() });
                return menu;
            }
        }
    }
}
