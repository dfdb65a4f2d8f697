using System;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>Builds the items of the main window's drop-down menus.</summary>
    internal static class MenuItems
    {
        public static MenuItem Add(ContextMenu menu, string header, Action action, bool isChecked = false)
        {
            var item = new MenuItem { Header = header, IsCheckable = isChecked, IsChecked = isChecked };
            item.Click += (s, e) => action();
            menu.Items.Add(item);
            return item;
        }
    }
}
