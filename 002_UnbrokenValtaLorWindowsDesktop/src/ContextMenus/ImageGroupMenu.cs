using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The Image Group drop-down: which image type the boxes show.</summary>
    public static class ImageGroupMenu
    {
        // The groups BoxImageCache.GetImageTypes knows (each stands for the image types ranked in Options for it).
        private static readonly string[] Groups = { "Boxes", "3D Boxes", "Carts", "3D Carts", "Clear Logos", "Backgrounds", "Screenshots", "Marquees", "Steam Banners" };

        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                foreach (var group in Groups)
                    MenuItems.Add(menu, group, () => new ImageTypeMenuAction(group).OnSelect(), App.MainViewModel?.ImageGroup == group);
                return menu;
            }
        }
    }
}
