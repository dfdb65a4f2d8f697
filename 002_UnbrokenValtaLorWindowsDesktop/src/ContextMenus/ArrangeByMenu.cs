using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The Arrange By drop-down: the fields the games can be arranged by; choosing the current one reverses the order.</summary>
    public static class ArrangeByMenu
    {
        internal static readonly string[] Fields = { "Title", "Platform", "ReleaseDate", "DateAdded", "LastPlayed", "PlayCount", "StarRating", "Developer", "Publisher", "Genre" };

        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                foreach (var name in Fields)
                {
                    var current = App.MainViewModel?.ArrangeBy == name;
                    MenuItems.Add(menu, current ? name + (App.MainViewModel.ArrangeByDesc ? " \u25BC" : " \u25B2") : name, () => new ArrangeByMenuAction(name).OnSelect(), current);
                }
                return menu;
            }
        }
    }
}
