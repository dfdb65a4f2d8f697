using System.Linq;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The side bar's hamburger menu: the Tools and View drop-downs as its two submenus.</summary>
    public static class HamburgerMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                menu.Items.Add(Submenu(Strings.LabelTools, ToolsMenu.Instance));
                menu.Items.Add(Submenu(Strings.LabelView, ViewMenu.Instance));
                return menu;
            }
        }

        // each Instance is a new menu, so its items can move into the submenu
        internal static MenuItem Submenu(string header, ContextMenu source)
        {
            var item = new MenuItem { Header = header };
            var items = source.Items.Cast<object>().ToList();
            source.Items.Clear();
            foreach (var child in items)
            {
                item.Items.Add(child);
            }

            return item;
        }
    }
}
