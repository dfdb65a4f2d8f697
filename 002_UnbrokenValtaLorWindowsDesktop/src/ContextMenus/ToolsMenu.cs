using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The Tools drop-down: the managers, media clean-up and the options.</summary>
    public static class ToolsMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                MenuItems.Add(menu, Strings.LabelManagePlatforms, ManagePlatformsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelManageEmulators, ManageEmulatorsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelManageStorefronts, ManageStorefrontsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelCleanUpMedia, CleanUpMediaMenuAction.Go);
                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelUpdates, CheckForUpdateMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelOptions, OptionsMenuAction.Go);
                return menu;
            }
        }
    }
}
