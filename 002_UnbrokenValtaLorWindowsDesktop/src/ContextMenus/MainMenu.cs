using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>The main window's Menu drop-down: the hamburger menu (the Tools and View drop-downs as submenus), then help and about.</summary>
    public static class MainMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = HamburgerMenu.Instance;
                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelWelcome, WelcomeMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelTutorials, TutorialsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelForums, ForumsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelReportIssue, ReportIssueMenuAction.Go);
                menu.Items.Add(new Separator());
                MenuItems.Add(menu, Strings.LabelChangelog, ChangelogMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelAbout, AboutMenuAction.Go);
                return menu;
            }
        }
    }
}
