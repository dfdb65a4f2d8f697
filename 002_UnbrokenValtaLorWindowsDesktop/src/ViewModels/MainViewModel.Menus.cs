/*
 * This part of the main view model holds the state that the main window's menus, panels and status
 * areas bind to: uppercase menu labels, visibility and size values for the side bar, controls bar
 * and game details panel, the current content and background view models, and taskbar progress.
 * The panel toggles set splitter sizes, minimum sizes and visibility together and then raise
 * change notifications so the grid layout follows, while many plain setters raise none. When the
 * content, details or background view model is replaced, the previous instance is disposed after
 * the new one is published. The matching view properties locate and bind a fresh view through
 * Caliburn.Micro on every read. The drop-down methods open shared context menu instances under the
 * toolbar buttons.
 */
using Unbroken.ValtaLor.Plugins.Data;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor;
using System.Windows.Media.Animation;
using Unbroken.ValtaLor.Windows.Transitions;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Unbroken.ValtaLor.Windows.Desktop.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using System.Windows.Media.Effects;
using ValtaLor;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using System.Windows.Shell;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using System.Linq.Expressions;
using System.Windows.Interop;
using System.Buffers;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public sealed partial class MainViewModel : ViewModelBase, IValtaLorMainViewModel
	{
		internal Window GetGameDetailsWindow()
		{
			// Returns null whenever no separate details window view model is set, so callers must
			// handle a missing window.
			return this._GameDetailsWindowViewModel?.Window;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user has opened a context
		/// menu.
		/// </summary>
		public bool OptionsOpen
		{
			get => optionsOpen;
			// The setter raises no change notification, so bound controls do not see a new value
			// until something else makes them re-read it.
			set => optionsOpen = value;
		}

		public string MenuText
		{
			// The resource label is uppercased with the current culture each time it is read, so
			// the text follows whatever culture is in effect when the binding reads it.
			get => Strings.LabelMenu.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string ViewText
		{
			get => Strings.LabelView.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string ToolsText
		{
			get => Strings.LabelTools.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string ImageGroupText
		{
			get => Strings.LabelImageGroup.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string ArrangeByText
		{
			get => Strings.LabelArrangeBy.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string BadgesText
		{
			get => Strings.LabelBadges.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
		}

		public string AchievementScoreText
		{
			get => m_AchievementScoreText;

			set
			{ 
				m_AchievementScoreText = value;
				// The lambda form lets Caliburn.Micro take the property name from the expression
				// rather than from a string literal.
				NotifyOfPropertyChange(() => AchievementScoreText);
			}
		}

		public Visibility AchievementScoreVisibility
		{
			get => _AchievementScoreVisibility;

			set
			{ 
				_AchievementScoreVisibility = value;
				NotifyOfPropertyChange(() => AchievementScoreVisibility);
			}
		}

		public string DownArrowText => "\uE0A1";

		public SideBarViewModel SideBarViewModel => _SideBarViewModel;

		public ControlsViewModel ControlsViewModel => m_ControlsViewModel;

		public WorkingViewModel WorkingViewModel => m_WorkingViewModel;

		/// <summary>
		/// The game being played in valtalor
		/// </summary>
		public Game GameBeingPlayed
		{
			get => gameBeingPlayed;
			private set => gameBeingPlayed = value;
		}

		/// <summary>
		/// The emulator being run (if it's running)
		/// </summary>
		public Emulator EmulatorBeingRun
		{
			get => m_EmulatorBeingRun;
			private set => m_EmulatorBeingRun = value;
		}

		/// <summary>
		/// The exe being run (if it's running)
		/// </summary>
		public string ExeBeingRun
		{
			get => _ExeBeingRun;
			private set => _ExeBeingRun = value;
		}

		/// <summary>
		/// Whether a steam game is being run (if one is)
		/// </summary>
		public bool SteamBeingRun
		{
			get => m_SteamBeingRun;
			private set => m_SteamBeingRun = value;
		}

		public string ImageGroup
		{
			get => imageGroup;
			set => imageGroup = value;
		}

		public Visibility ControlsVisibility
		{
			get => m_ControlsVisibility;
			set => m_ControlsVisibility = value;
		}

		public Visibility GameDetailsVisibility
		{
			get => gameDetailsVisibility;
			set => gameDetailsVisibility = value;
		}

		public Visibility SideBarVisibility
		{
			get => m_SideBarVisibility;
			set => m_SideBarVisibility = value;
		}

		public Visibility MaximizeVisibility
		{
			get
			{
				// Maximize and restore visibility are derived from the live window state and
				// always take opposite values. Before the main window exists, maximize is visible
				// and restore is collapsed. Neither has a backing field.
				if (mainWindow is not null && mainWindow.WindowState == WindowState.Maximized)
				{
					return Visibility.Collapsed;
				}

				return Visibility.Visible;
			}
		}

		public Visibility RestoreVisibility
		{
			get
			{
				if (mainWindow is not null && mainWindow.WindowState == WindowState.Maximized)
				{
					return Visibility.Visible;
				}

				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The working strip takes 104 units of height while visible and none otherwise. The
		/// WorkingVisibility setter raises the change for this value, because it has no
		/// notification of its own.
		/// </summary>
		public double WorkingControlHeight => WorkingVisibility == Visibility.Visible ? 104 : 0;

		public Visibility WorkingVisibility
		{
			get => workingVisibility;

			set
			{ 
				// Setting the same value again returns early and skips both notifications and the
				// scroll bar margin refresh.
				if (workingVisibility == value)
				{
					return;
				}

				workingVisibility = value;
				NotifyOfPropertyChange(() => WorkingVisibility);
				NotifyOfPropertyChange(() => WorkingControlHeight);
				// Only the boxes content layout has its vertical scroll bar margin refreshed when
				// the working strip appears or disappears. Other content types are not told.
				BoxesContentViewModel contentViewModel = ContentViewModel as BoxesContentViewModel;

				if (contentViewModel is not null)
				{
					contentViewModel.NotifyOfPropertyChange(() => contentViewModel.VerticalScrollBarMargin);
				}
			}
		}

		public bool WorkingVisible => WorkingVisibility == Visibility.Visible;

		public bool ShowGameIconsOnHover
		{
			get => m_ShowGameIconsOnHover;
			set =>  m_ShowGameIconsOnHover = value;
		}

		public bool ShowHiddenGames
		{
			get => m_ShowHiddenGames;

			set
			{ 
				if (value == m_ShowHiddenGames)
				{
					return;
				}

				m_ShowHiddenGames = value;
				// The side bar is rebuilt only when the flag actually changes. SideBarViewModel is
				// dereferenced without a null check, so the side bar must already exist.
				SideBarViewModel.Repopulate();
			}
		}

		public bool ShowBrokenGames
		{
			get => showBrokenGames;

			set
			{ 
				if (value == showBrokenGames)
				{
					return;
				}

				showBrokenGames = value;
				SideBarViewModel.Repopulate();
			}
		}

		public bool HideGamesMissingVideos
		{
			get => hideGamesMissingVideos;
			set => hideGamesMissingVideos = value;
		}

		public bool HideGamesMissingBoxFrontImage
		{
			get => m_HideGamesMissingBoxFrontImage;
			set => m_HideGamesMissingBoxFrontImage = value;
		}

		public bool HideGamesMissingScreenshotImage
		{
			get => _HideGamesMissingScreenshotImage;
			set => _HideGamesMissingScreenshotImage = value;
		}

		public bool HideGamesMissingClearLogoImage
		{
			get => _HideGamesMissingClearLogoImage;
			set => _HideGamesMissingClearLogoImage = value;
		}

		public bool HideGamesMissingBackgroundImage
		{
			get => _HideGamesMissingBackgroundImage;
			set => _HideGamesMissingBackgroundImage = value;
		}

		public bool ShowVersions
		{
			get => _ShowVersions;
			set => _ShowVersions = value;
		}

		public bool AutoPlayMusic
		{
			get => m_AutoPlayMusic;
			set => m_AutoPlayMusic = value;
		}

		public bool ShuffleMusic
		{
			get => m_ShuffleMusic;
			set => m_ShuffleMusic = value;
		}

		public bool AutoPlayVideos
		{
			get => autoPlayVideos;
			set => autoPlayVideos = value;
		}

		public bool ShowScrollBar
		{
			get => showScrollBar;

			set
			{ 
				if (showScrollBar == value)
				{
					return;
				}

				showScrollBar = value;
				// The chained assignment gives the content and the side bar the same value: Auto
				// when the scroll bar is shown, and the WPF Hidden mode when it is not. Hidden
				// removes the bar but still lets the content scroll.
				SideBarViewModel.ScrollBarVisibility = ContentViewModel.ScrollBarVisibility = value ? System.Windows.Controls.ScrollBarVisibility.Auto : System.Windows.Controls.ScrollBarVisibility.Hidden;
				GameDetailsViewModel gameDetails = GameDetailsViewModel;

				if (gameDetails is not null)
				{
					// The details panel copies the side bar's value. The change is raised on the
					// details view model itself so that its view re-reads the value.
					gameDetails.ScrollBarVisibility = SideBarViewModel.ScrollBarVisibility;
					gameDetails.NotifyOfPropertyChange(() => gameDetails.ScrollBarVisibility);
				}
			}
		}

		public bool ShowSideBar
		{
			get => showSideBar;

			set
			{ 
				if (showSideBar == value)
				{
					return;
				}

				showSideBar = value;

				// Showing the side bar sets a 5-unit splitter and a 230 minimum, restores the
				// width saved in settings, and hides the content logo. Hiding zeroes all three
				// sizes and shows the logo in the content area instead.
				if (value)
				{
					SideBarGridSplitterWidth = 5;
					SideBarMinWidth = 230;
					NotifyOfPropertyChange(() => SideBarMinWidth);
					NotifyOfPropertyChange(() => SideBarGridSplitterWidth);
					// SideBarWidth raises its own notification, which is why it is not notified
					// here.
					SideBarWidth = Root.DataManager.Settings.SideBarSize;
					ContentViewModel.LogoVisibility = Visibility.Collapsed;
					SideBarVisibility = Visibility.Visible;
					NotifyOfPropertyChange(() => SideBarVisibility);

					return;
				}

				SideBarGridSplitterWidth = 0;
				SideBarMinWidth = 0;
				NotifyOfPropertyChange(() => SideBarMinWidth);
				NotifyOfPropertyChange(() => SideBarGridSplitterWidth);
				SideBarWidth = 0;
				ContentViewModel.LogoVisibility = Visibility.Visible;
				SideBarVisibility = Visibility.Collapsed;
				NotifyOfPropertyChange(() => SideBarVisibility);
			}
		}

		public bool ShowSidebarIcons
		{
			get => showSidebarIcons;
			set => showSidebarIcons = value;
		}

		public bool ShowControlsBar
		{
			get => _ShowControlsBar;

			set
			{ 
				if (_ShowControlsBar == value)
				{
					return;
				}

				_ShowControlsBar = value;

				if (!value)
				{
					// Hiding the controls bar zeroes the splitter, the minimum and the height.
					// Showing it uses a 5-unit splitter, a 50 minimum and the height saved in
					// settings.
					ControlsBarGridSplitterHeight = 0D;
					ControlsBarMinHeight = 0D;
					NotifyOfPropertyChange(() => ControlsBarMinHeight);
					ControlsBarHeight = 0D;
					ControlsVisibility = Visibility.Collapsed;
					NotifyOfPropertyChange(() => ControlsVisibility);
				}
				else
				{
					ControlsBarGridSplitterHeight = 5;
					ControlsBarMinHeight = 50;
					NotifyOfPropertyChange(() => ControlsBarMinHeight);
					ControlsBarHeight = Root.DataManager.Settings.ControlsBarHeight;
					ControlsVisibility = Visibility.Visible;
					NotifyOfPropertyChange(() => ControlsVisibility);
				}

				// Working padding is on only while the controls bar is hidden. The splitter height
				// change is raised once after either branch.
				WorkingViewModel.PaddingEnabled = !value;
				NotifyOfPropertyChange(() => ControlsBarGridSplitterHeight);
			}
		}

		/// <summary>
		/// Gets or sets whether the Game Details are open
		/// </summary>
		public bool ShowGameDetails
		{
			get => m_ShowGameDetails;

			set
			{ 
				if (m_ShowGameDetails == value)
				{
					return;
				}

				m_ShowGameDetails = value;

				if (value)
				{
					GameDetailsGridSplitterWidth = 5;
					GameDetailsMinWidth = 200;
					NotifyOfPropertyChange(() => GameDetailsMinWidth);
					// The width comes from the saved FiltersWidth setting and falls back to 460
					// when that setting is null.
					GameDetailsWidth = Root.DataManager.Settings.FiltersWidth ?? 460;
					GameDetailsVisibility = Visibility.Visible;
					NotifyOfPropertyChange(() => GameDetailsVisibility);
				}
				else
				{
					if (_GameDetailsWindowViewModel is not null)
					{
						// While a separate details window view model exists,
						// PopInGameDetails(true) runs before the panel is collapsed.
						PopInGameDetails(true);
					}

					GameDetailsGridSplitterWidth = 0;
					GameDetailsMinWidth = 0;
					NotifyOfPropertyChange(() => GameDetailsMinWidth);
					GameDetailsWidth = 0;
					GameDetailsVisibility = Visibility.Collapsed;
					NotifyOfPropertyChange(() => GameDetailsVisibility);
				}
				NotifyOfPropertyChange(() => GameDetailsGridSplitterWidth);
			}
		}

		public double SideBarGridSplitterWidth
		{
			get => _SideBarGridSplitterWidth;
			set => _SideBarGridSplitterWidth = value;
		}

		public double ControlsBarGridSplitterHeight
		{
			get => _ControlsBarGridSplitterHeight;
			set => _ControlsBarGridSplitterHeight = value;
		}

		public double GameDetailsGridSplitterWidth
		{
			get => _GameDetailsGridSplitterWidth;
			set => _GameDetailsGridSplitterWidth = value;
		}

		public double SideBarMinWidth
		{
			get => sideBarMinWidth;
			set => sideBarMinWidth = value;
		}

		public double SideBarMaxWidth
		{
			get => _SideBarMaxWidth;
			set => _SideBarMaxWidth = value;
		}

		public double GameDetailsMinWidth
		{
			get => _GameDetailsMinWidth;
			set => _GameDetailsMinWidth = value;
		}

		public double ControlsBarMinHeight
		{
			get => controlsBarMinHeight;
			set => controlsBarMinHeight = value;
		}

		public Thickness WindowControlsMargin
		{
			get
			{
				// When maximized the window controls get no margin. Otherwise they get 1 unit on
				// the top and right edges.
				if (mainWindow is not null && mainWindow.WindowState == WindowState.Maximized)
				{
					return new Thickness(0);
				}

				return new Thickness(0, 1, 1, 0);
			}
		}

		/// <summary>
		/// Gets or sets the current content in the details panel.
		/// </summary>
		public GameDetailsViewModel GameDetailsViewModel
		{
			get => _GameDetailsViewModel;

			set
			{ 
				// Assigning the same instance does nothing. In particular, it does not stop the
				// video or dispose anything.
				if (value == _GameDetailsViewModel)
				{
					return;
				}


				// Side bar detail loading is stopped for every new value except a
				// PlatformFiltersDetailsViewModel, and also for null.
				if (value is not PlatformFiltersDetailsViewModel)
				{
					SideBarViewModel.StopLoadingDetails();
				}

				// Video playback is stopped before the swap whatever the new details are.
				VideoControl.Stop();
				var oldDetails = _GameDetailsViewModel;
				_GameDetailsViewModel = value;

				NotifyOfPropertyChange(() => GameDetailsViewModel);
				NotifyOfPropertyChange(()=>GameDetailsView);

				if (_GameDetailsWindowViewModel is not null)
				{
					// The separate details window, if there is one, is pointed at the new model
					// before the old one is disposed.
					_GameDetailsWindowViewModel.BaseModel = _GameDetailsViewModel;	
				}

				if (oldDetails == null)
                {
					return;
                }
				// Disposal comes last, after the new model is published to bindings and to the
				// separate window.
				oldDetails.Dispose();
			}
		}

		public object GameDetailsView
		{
			get
			{
				// While a separate details window view model exists, the inline host gets null.
				// With no details it gets an empty UIElement. Otherwise each read locates and
				// binds a new view.
				if (_GameDetailsWindowViewModel is null)
				{
					if (GameDetailsViewModel is not null)
					{
						UIElement view = ViewLocator.LocateForModel(GameDetailsViewModel, null, null);
						ViewModelBinder.Bind(GameDetailsViewModel, view, null);

						return view;
					}

					return new UIElement();
				}

				return null;
			}
		}

		public ContentBackgroundViewModel ContentBackgroundViewModel
		{
			get => m_ContentBackgroundViewModel;

			set
			{ 
				// The setter does nothing when both values are null, or when both are set and
				// share an ImagePath. For example, assigning a new model with the same image path
				// leaves the old instance in place. A switch between null and non-null always goes
				// through.
				if (value is null && m_ContentBackgroundViewModel is null || value is not null && m_ContentBackgroundViewModel is not null && value.ImagePath == m_ContentBackgroundViewModel.ImagePath)
				{
					return;
				}

				var oldValue = m_ContentBackgroundViewModel;
				m_ContentBackgroundViewModel = value;

				NotifyOfPropertyChange(() => ContentBackgroundViewModel);
				NotifyOfPropertyChange(() => ContentBackgroundView);

				if (oldValue == null)
                {
					return;
                }
				// The old background is disposed only after the new one and its view have been
				// announced.
				oldValue.Dispose();
			}
		}

		public Visibility WindowBorderVisibility
		{
			get => windowBorderVisibility;
			set => windowBorderVisibility = value;
		}

		/// <summary>
		/// This is false when the window does not exist yet, because a null visibility never equals
		/// Hidden.
		/// </summary>
		public bool WindowHidden => mainWindow?.Visibility == Visibility.Hidden;

		public object ContentBackgroundView
		{
			get
			{
				if (ContentBackgroundViewModel is not null)
				{
					UIElement view = ViewLocator.LocateForModel(ContentBackgroundViewModel, null, null);
					ViewModelBinder.Bind(ContentBackgroundViewModel, view, null);

					return view;
				}

				return new UIElement();
			}
		}

		public ContentViewModelBase ContentViewModel
		{
			get => m_ContentViewModel;

			set
			{ 
				if (m_ContentViewModel == value)
				{
					return;
				}

				var oldContent = m_ContentViewModel;

				// Cached item images are cleared before the content is switched.
				ItemViewModelBase.ClearImages();
				m_ContentViewModel = value;

				if (value is not null)
				{
					// The content logo is shown only while the side bar is hidden, matching what
					// ShowSideBar sets.
					value.LogoVisibility = ShowSideBar ? Visibility.Collapsed : Visibility.Visible;
				}

				NotifyOfPropertyChange(() => ContentViewModel);
				NotifyOfPropertyChange(() => ContentView);

				if (value is not null)
				{
					// The new content is activated before the old one is disposed. If the new
					// value is null, the old content is still disposed.
					value.OnActivated();

					if (oldContent is not null)
					{
						oldContent.Dispose();
					}
				}
				else if (oldContent is not null)
				{
					oldContent.Dispose();
				}

				var controlsViewModel = ControlsViewModel;

				if (controlsViewModel is not null)
				{
					// The controls bar is told about the new selection. When the content is null
					// it gets an empty list, so it is never passed null.
					controlsViewModel.SelectionChanged(value?.SelectedItems ?? new List<ItemViewModelBase>());
				}
			}
		}

		public object ContentView
		{
			get
			{
				if (ContentViewModel is null)
				{
					return new UIElement();
				}

				// A new view is located and bound on every read, so each ContentView change
				// notification yields a fresh visual.
				UIElement view = ViewLocator.LocateForModel(ContentViewModel, null, null);
				ViewModelBinder.Bind(ContentViewModel, view, null);

				return view;
			}
		}

		/// <summary>
		/// The content and details areas use the "Fade Quick" transition, and the background uses
		/// "Fade".
		/// </summary>
		public TransitionSelector ContentTransitionSelector => Transitions.Transitions.GetTransitionSelector("Fade Quick");

		public TransitionSelector ContentBackgroundTransitionSelector => Transitions.Transitions.GetTransitionSelector("Fade");

		public TransitionSelector GameDetailsTransitionSelector => Transitions.Transitions.GetTransitionSelector("Fade Quick");

		public double GameDetailsWidth
		{
			get => gameDetailsWidth;

			set
			{ 
				// Changes smaller than 0.01 are ignored. For example, 460.004 replacing 460 raises
				// no notification, which stops tiny layout rounding from looping through bindings.
				if (Math.Abs(gameDetailsWidth - value) < 0.01)
				{
					return;
				}

				gameDetailsWidth = value;
				NotifyOfPropertyChange(() => GameDetailsWidth);
			}
		}

		public double SideBarWidth
		{
			get => _SideBarWidth;

			set
			{ 
				if (Math.Abs(_SideBarWidth - value) < 0.01)
				{
					return;
				}

				_SideBarWidth = value;
				NotifyOfPropertyChange(() => SideBarWidth);
			}
		}

		public double ControlsBarHeight
		{
			get => controlsBarHeight;

			set
			{ 
				// Unlike the width setters, this one always notifies, even when the value is
				// unchanged.
				controlsBarHeight = value;
				NotifyOfPropertyChange(() => ControlsBarHeight);
			}
		}

		public void SetProcessingState(bool show, double percentage)
		{
			if (!show)
			{
				// Hiding does not reset the throttle time, so the next show may skip its first
				// width update if it comes within 300 ms.
				ProcessingVisibility = Visibility.Collapsed;

				return;
			}

			// Bar widths change at most once every 300 ms of local clock time, but visibility is
			// set on every call. The percentage is a fraction: 0.25 gives 0.25* filled and 0.75*
			// remaining.
			if (lastProcessingWidthChange < DateTime.Now.Subtract(new TimeSpan(0, 0, 0, 0, 300)))
			{
				lastProcessingWidthChange = DateTime.Now;
				ProcessingWidth = new GridLength(percentage, GridUnitType.Star);
				ProcessingWidthLeft = new GridLength(1D - percentage, GridUnitType.Star);
			}

			ProcessingVisibility = Visibility.Visible;
		}

		public TaskbarItemProgressState TaskbarState
		{
			get => m_TaskbarState;

			set
			{ 
				m_TaskbarState = value;
				NotifyOfPropertyChange(() => TaskbarState);
			}
		}

		public string TaskbarDescription
		{
			get => m_TaskbarDescription;

			set
			{ 
				m_TaskbarDescription = value;
				NotifyOfPropertyChange(() => TaskbarDescription);
			}
		}

		public double TaskbarProgress
		{
			get => _TaskbarProgress;

			set
			{ 
				_TaskbarProgress = value;
				NotifyOfPropertyChange(() => TaskbarProgress);
			}
		}

		public void ToolsDropDown()
		{
			// A wait cursor is shown while the shared menu instance is fetched and opened below
			// the tools button, and it is released when the using block ends.
			using (new WaitCursor())
			{
				ContextMenu menu = ToolsMenu.Instance;
				menu.Placement = PlacementMode.Bottom;
				menu.PlacementTarget = toolsDropDownButton;
				menu.IsOpen = true;
			}
		}

		public static void ToggleShowBadges()
		{
			// When this check returns true, the badge setting is flipped and the side bar is
			// rebuilt through App.MainViewModel, which may be null. Otherwise a yes/no prompt with
			// Yes as the default offers to open the premium web page.
			if (global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy())
			{
				Root.DataManager.Settings.ShowBadges = !Root.DataManager.Settings.ShowBadges;
				App.MainViewModel?.SideBarViewModel?.Repopulate();

				return;
			}

			if (MessageBoxManager.PromptYesNo(Strings.MessageBadgesPremium, DialogTheming.Controls.MessageBoxResult.Yes) == DialogTheming.Controls.MessageBoxResult.Yes)
			{
				Root.OpenWebLink("https://www.game-launcher.example/premium");
			}
		}

		public bool IsLoaded
		{
			get => _IsLoaded;
			// The setter is private and raises no notification.
			private set => _IsLoaded = value;
		}

		public string MenuLabel => Strings.LabelMenu;

		/// <summary>
		/// Gets or sets the size of the window prior to the user collapsing the
		/// content.
		/// </summary>
		public Size SizeBeforeCollapse
		{
			get => sizeBeforeCollapse;
			private set => sizeBeforeCollapse = value;
		}			

		/// <summary>
		/// Each read creates a new ActionCommand that wraps the same static menu action.
		/// </summary>
		public ActionCommand EnterImageViewCommand => new(MenuActions.ImagesViewMenuAction.Go);

		public ActionCommand EnterListViewCommand => new(MenuActions.ListViewMenuAction.Go);

		public void EnterImagesView()
		{
			// This runs the same action as EnterImageViewCommand, but directly, without a command
			// object.
			MenuActions.ImagesViewMenuAction.Go();
		}

		public void EnterListView()
		{
			MenuActions.ListViewMenuAction.Go();
		}

		public void ViewDropDown()
		{
			using (new WaitCursor())
			{
				// This is the view menu version of ToolsDropDown, anchored below the view button.
				ContextMenu menu = ViewMenu.Instance;
				menu.Placement = PlacementMode.Bottom;
				menu.PlacementTarget = viewDropDownButton;
				menu.IsOpen = true;
			}
		}
	}
}
