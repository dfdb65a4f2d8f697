using System.Linq;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The Image Group drop-down: which image type the boxes show.</summary>
    public static class ImageGroupMenu
    {
        private static readonly string[] Defaults = { "Box - Front", "Box - 3D", "Cart - Front", "Cart - 3D", "Clear Logo", "Fanart - Background", "Screenshot - Gameplay", "Arcade - Marquee" };

        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                var groups = Defaults.Concat(Root.DataManager?.ImageTypeSettings.Keys ?? Enumerable.Empty<string>()).Distinct().ToList();
                foreach (var group in groups)
                    MenuItems.Add(menu, group, () => new ImageTypeMenuAction(group).OnSelect(), App.MainViewModel?.ImageGroup == group);
                return menu;
            }
        }
    }
}
