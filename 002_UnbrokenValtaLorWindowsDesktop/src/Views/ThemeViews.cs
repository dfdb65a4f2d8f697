using System.Windows;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
	// The views' content is the theme's loose XAML (LBThemes/<theme>/Views/<name>.xaml, written for the Default theme by App.CopyThemeXaml),
	// which Bootstrapper.GetOrCreateView loads; these types are only what Caliburn's ViewLocator finds by name for each view model.
	public class MainView : Window { }
	public class SideBarView : UserControl { }
	public class GameDetailsView : UserControl { }
	public class PlatformFiltersDetailsView : UserControl { }
	public class BoxesContentView : UserControl { }
	public class ListContentView : UserControl { }
	public class ContentBackgroundView : UserControl { }
	public class ControlsView : UserControl { }
	public class NotificationListView : UserControl { }
	public class NotificationView : UserControl { }
	public class WorkingView : UserControl { }
	public class StartupView : UserControl { }
	public class ShutdownView : UserControl { }
	public class PauseView : UserControl { }
}
