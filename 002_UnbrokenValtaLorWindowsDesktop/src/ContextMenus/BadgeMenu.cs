using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The Badges drop-down: show or hide badges, each badge on or off, and the badge images folder.</summary>
    public static class BadgeMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                MenuItems.Add(menu, Strings.LabelBadges, MainViewModel.ToggleShowBadges, Root.DataManager?.Settings?.ShowBadges ?? false);
                menu.Items.Add(new Separator());
                var active = new System.Collections.Generic.HashSet<string>(BadgeManager.ActiveIds);
                foreach (var badge in BadgeManager.Badges)
                    MenuItems.Add(menu, badge.Name, () => MainViewModel.ToggleBadge(badge), active.Contains(badge.UniqueId));
                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelChangeBadgeImages, MainViewModel.ChangeBadgeImages);
                return menu;
            }
        }
    }
}
