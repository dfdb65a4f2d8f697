/*
 * Builds the Options dialog's page tree and coordinates selecting, saving and closing it. The
 * constructor records the language and theme in effect when the dialog opens, then builds
 * top-level OptionsItemViewModel nodes, each holding a page view model and optional child nodes.
 * Tree selection goes through SelectedOptionsPageViewModel, which calls OnPageLeave on the old
 * page and OnPageEnter on the new one. Ok compares theme and language against the recorded values,
 * may prompt the user, and saves every page depth-first. It then starts a new instance if a
 * restart is needed and closes the window stored by AttachView. Dispose clears events shared
 * across pages and reapplies dialog colours from settings.
 */
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsViewModel : ViewModelBase
	{
		/// <summary>
		/// Captured once in the constructor; Ok compares the current selections against these to
		/// decide whether a restart is required.
		/// </summary>
		private readonly string _originalLanguage;
		private readonly string _originalTheme;

		/// <summary>
		/// Kept in fields because Ok reads Theme and LanguageSelected from these two pages
		/// directly; every other page is reached only through the tree.
		/// </summary>
		private readonly OptionsVisualsPageViewModel _visualsPageViewModel;
		private readonly OptionsGeneralPageViewModel _generalPageViewModel;

		/// <summary>
		/// Set only by Cancel; Ok never sets it, so a dialog closed through Ok reports false.
		/// </summary>
		private bool _isCancelled;

		/// <summary>
		/// Starts as the general page, assigned straight to the field, so no OnPageEnter or change
		/// notification fires for that first page.
		/// </summary>
		private OptionsPageViewModelBase _selectedOptionsPageViewModel;
		/// <summary>
		/// Assigned in AttachView and closed by Ok, so Ok depends on AttachView having received a
		/// Window.
		/// </summary>
		private System.Windows.Window _window;
		private readonly System.Collections.Generic.List<OptionsItemViewModel> _items;

		public OptionsViewModel()
		{
			_originalLanguage = Culture.GetActiveAvailableCultureCode();

			_originalTheme = Root.DataManager.Settings.Theme;

			_generalPageViewModel = new OptionsGeneralPageViewModel();
			// Bypasses the property setter on purpose: the setter would call OnPageLeave and
			// OnPageEnter and notify before any view is attached.
			_selectedOptionsPageViewModel = _generalPageViewModel;

			_items = new System.Collections.Generic.List<OptionsItemViewModel>();

			// The order of the Items.Add calls is the order of the top-level tree nodes.
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelGeneral,
				_generalPageViewModel,
				new()
				{
					// general sub pages
					new(Properties.Strings.LabelDebugging, new OptionsDebuggingPageViewModel()),
					new(Properties.Strings.LabelNotifications, new OptionsNotificationsPageViewModel()),
					new(Properties.Strings.LabelAutomatedImports, new OptionsAutomatedImportsPageViewModel()),
					new(Properties.Strings.LabelStartupApplications, new OptionsStartupPageViewModel()),
					new(Properties.Strings.LabelSystemTray, new OptionsSystemTrayPageViewModel()),
					new(Properties.Strings.LabelUpdates, new OptionsUpdatesPageViewModel()),
					new(Properties.Strings.LabelVideoPlayback, new OptionsVideoPageViewModel()),
				},
				true
			));

			// Group nodes like this one use an OptionsBlankPageViewModel titled with the group
			// label as the parent page; SaveAll still calls Save on it like any other page.
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelData,
				new OptionsBlankPageViewModel(Properties.Strings.LabelData),
				new()
				{
					new(Properties.Strings.LabelBackups, new OptionsBackupsPageViewModel()),
					new(Properties.Strings.LabelRegionPriorities, new OptionsRegionPrioritiesViewModel()),
					new(Properties.Strings.LabelSearch, new OptionsSearchPageViewModel()),
				}
			));

			// Each suggestion page receives the stored XML string and a callback that writes an
			// edited string back into settings. It also receives the GameSuggester default list
			// converted with ToSaveData.
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelRelatedGames,
				new OptionsBlankPageViewModel(Properties.Strings.LabelRelatedGames),
				new()
				{
					new(Properties.Strings.LabelSimilarGames,
						new OptionsGamesSuggestionPageViewModel(
							Properties.Strings.LabelSimilarGames,
							Root.DataManager.Settings.SimilarGamesXmlString,
							(saveDataString) => { Root.DataManager.Settings.SimilarGamesXmlString = saveDataString; },
							Data.GameSuggester.GetSimilarGamesDefault().ToSaveData()
						)
					),

					new(Properties.Strings.LabelRecommendedGames,
						new OptionsGamesSuggestionPageViewModel(
							Properties.Strings.LabelRecommendedGames,
							Root.DataManager.Settings.RecommendedGamesXmlString,
							(saveDataString) => { Root.DataManager.Settings.RecommendedGamesXmlString = saveDataString; },
							Data.GameSuggester.GetRecommendedGamesDefault().ToSaveData()
						)
					),

					new(Properties.Strings.LabelPossiblePorts,
						new OptionsGamesSuggestionPageViewModel(
							Properties.Strings.LabelPossiblePorts,
							Root.DataManager.Settings.PossiblePortsXmlString,
							(saveDataString) => { Root.DataManager.Settings.PossiblePortsXmlString = saveDataString; },
							Data.GameSuggester.GetPossiblePorts().ToSaveData()
						)
					),
				}
			));

			// Each priorities page gets a title, a flag and a save callback storing a string into
			// settings. It also gets a defaults factory and the current setting split on commas,
			// e.g. "a,b,c" becomes ["a","b","c"]. The flag is true for every image type and false
			// only for video. The defaults are wrapped in a lambda, so they are split each time
			// the page asks; the current value is split once, here.
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.FieldMedia,
				new OptionsBlankPageViewModel(Properties.Strings.FieldMedia),
				new()
				{
					new(Properties.Strings.LabelFrontPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelFrontPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.FrontImageTypePriorities = save;
							},
							() => DataManager.GetFrontImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.FrontImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelBackPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelBackPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.BackImageTypePriorities = save;
							},
							() => DataManager.GetBackImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.BackImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.Label3DBoxPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.Label3DBoxPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.Box3DImageTypePriorities = save;
							},
							() => DataManager.GetBox3dImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.Box3DImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelCartFrontPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelCartFrontPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.CartFrontImageTypePriorities = save;
							},
							() => DataManager.GetCartFrontImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.CartFrontImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelCartBackPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelCartBackPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.CartBackImageTypePriorities = save;
							},
							() => DataManager.GetCartBackImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.CartBackImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.Label3DCartPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.Label3DCartPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.Cart3DImageTypePriorities = save;
							},
							() => DataManager.GetCart3dImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.Cart3DImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelBackgroundPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelBackgroundPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.BackgroundImageTypePriorities = save;
							},
							() => DataManager.GetBackgroundImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.BackgroundImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelMarqueePriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelMarqueePriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.MarqueeImageTypePriorities = save;
							},
							() => DataManager.GetMarqueeImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.MarqueeImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelScreenshotPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelScreenshotPriorities,
							true,
							(save) =>
							{
								Root.DataManager.Settings.ScreenshotsImageTypePriorities = save;
							},
							() => DataManager.GetScreenshotImageDefaultPriorities().Split(','),
							Root.DataManager.Settings.ScreenshotsImageTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelVideoPriorities,
						new OptionsPrioritiesViewModel(
							Properties.Strings.LabelVideoPriorities,
							false,
							(save) =>
							{
								Root.DataManager.Settings.VideoTypePriorities = save;
							},
							() => DataManager.GetVideoTypeDefaultPriorities().Split(','),
							Root.DataManager.Settings.VideoTypePriorities.Split(',')
						)
					),

					new(Properties.Strings.LabelViewing, new OptionsViewingViewModel()),
				}
			));

			// One boxes page instance is placed in the tree under Boxes and also handed to the
			// visuals page, so both work on the same object.
			var optionsBoxesPageViewModel = new OptionsBoxesPageViewModel();
			_visualsPageViewModel = new OptionsVisualsPageViewModel(optionsBoxesPageViewModel);
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelVisuals,
				new OptionsBlankPageViewModel(Properties.Strings.LabelVisuals),
				new()
				{
					new(
						Properties.Strings.LabelBackgrounds,
						new OptionsBackgroundsPageViewModel(),
						new()
						{
							new(Properties.Strings.ValueDefault, new OptionsDefaultBackgroundViewModel())
						}
					),

					new(Properties.Strings.LabelBoxes, optionsBoxesPageViewModel, new() { new(Properties.Strings.LabelSpacing, new OptionsBoxesSpacingPageViewModel()) }),
					new(Properties.Strings.LabelFiltersSideBar, new OptionsSideBarPageViewModel()),
					new(Properties.Strings.LabelGameDetails, new OptionsGameDetailsPageViewModel()),
					new(Properties.Strings.LabelPlatformDetails, new OptionsPlatformFilterDetailsPageViewModel()),
					new(Properties.Strings.LabelDialogTheme, new OptionsDialogThemePageViewModel()),

					new(
						Properties.Strings.LabelMainWindowTheme,
						_visualsPageViewModel,
						new()
						{
							new(Properties.Strings.LabelColors, new OptionsColorsPageViewModel()),
							new(Properties.Strings.LabelFeatures, new OptionsFeaturesPageViewModel()),
							new(Properties.Strings.LabelFonts, new OptionsFontPageViewModel()),
						}
					),
				}
			));

			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelIntegrations,
				new OptionsBlankPageViewModel(Properties.Strings.LabelIntegrations),
				new()
				{
					new(Properties.Strings.LabelDosBox, new OptionsDosboxPageViewModel()),
					new(Properties.Strings.LabelEmuMovies, new OptionsEmuMoviesPageViewModel()),
					new(Properties.Strings.ValueEpicGames, new OptionsEpicGamesPageViewModel()),
					new(Properties.Strings.LabelGog, new OptionsGogPageViewModel(Properties.Strings.LabelGog)),
					new(Properties.Strings.LabelLEDBlinky, new OptionsLedBlinkyViewModel()),
					new(Properties.Strings.LabelMame, new OptionsMamePageViewModel(Properties.Strings.LabelMame)),
					new(Properties.Strings.LabelOrigin, new OptionsOriginPageViewModel(Properties.Strings.LabelOrigin)),
					new(Properties.Strings.LabelRetroAchievements, new OptionsRetroAchievementsPageViewModel()),
					new(Properties.Strings.LabelSteam, new OptionsSteamPageViewModel(Properties.Strings.LabelSteam)),
					new(Properties.Strings.LabelObsStudio, new OptionsObsPageViewModel(Properties.Strings.LabelObsStudio)),
				}
			));

			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelGameplay,
				new OptionsBlankPageViewModel(Properties.Strings.LabelGameplay),
				new()
				{
					new(Properties.Strings.LabelGameStartup, new OptionsGameStartupPageViewModel()),
					new(Properties.Strings.LabelGamePause, new OptionsGamePausePageViewModel()),
					new(Properties.Strings.LabelScreenCapture, new OptionsScreenCapturePageViewModel()),
				}
			));

			// Unlike the other groups, this parent node carries a real page rather than a blank
			// one.
			Items.Add(new OptionsItemViewModel(
				Properties.Strings.LabelGameControllers,
				new OptionsGameControllersPageViewModel(),
				new()
				{
					new(Properties.Strings.LabelMappings, new OptionsMappingsPageViewModel()),
				}
			));
		}

		public string OptionsLabel =>
			Properties.Strings.LabelOptions;

		public string OkLabel =>
			Properties.Strings.LabelOk;

		public string CancelLabel =>
			Properties.Strings.LabelCancel;

		/// <summary>
		/// Only Cancel sets this, through the private setter.
		/// </summary>
		public bool IsCancelled
		{
			get => _isCancelled;
			private set
			{
				_isCancelled = value;
			}
		}

		public System.Collections.Generic.List<OptionsItemViewModel> Items =>
			_items;

		public OptionsPageViewModelBase? SelectedOptionsPageViewModel
		{
			get => _selectedOptionsPageViewModel;
			set
			{
				// Reselecting the current page is a no-op, so no leave/enter pair fires for it.
				if (_selectedOptionsPageViewModel == value)
					return;

				// The old page is told it is leaving before the field changes, while it is still
				// the current page.
				_selectedOptionsPageViewModel?.OnPageLeave();

				// Null is accepted here despite the non-nullable field; OnSelectedItemChanged
				// passes null when the tree selection is not an item.
				_selectedOptionsPageViewModel = value!;
				NotifyOfPropertyChange(() => SelectedOptionsPageViewModel);

				_selectedOptionsPageViewModel?.OnPageEnter();
			}
		}

		/// <summary>
		/// Searches each top-level branch depth-first without selecting anything and returns the
		/// first match, or null when no page matches.
		/// </summary>
		public T GetPage<T>()
			where T : OptionsPageViewModelBase
		{
			if (Items == null)
				return default(T);

			foreach (var itemViewModel in Items)
			{
				var page = FindPage<T>(itemViewModel, false) as T;

				if (page != null)
					return page;
			}

			return default(T);
		}

		private OptionsPageViewModelBase? FindPage<T>(OptionsItemViewModel itemViewModel, bool selectItem = true)
			where T : OptionsPageViewModelBase
		{
			if (itemViewModel == null)
				return null;

			// Matches the exact runtime type only; a page whose type derives from T is not
			// returned.
			if (itemViewModel.PageViewModel.GetType() == typeof(T))
			{
				if (selectItem)
					itemViewModel.IsSelected = true;

				return itemViewModel.PageViewModel;
			}

			if (itemViewModel.Items == null || !itemViewModel.Items.Any())
				return null;

			// Pre-order search: the parent's page is checked before any child, and the first
			// branch that matches ends the search.
			foreach (var item in itemViewModel.Items)
			{
				var page = FindPage<T>(item, selectItem);

				if (page != null)
					return page;
			}

			return null;
		}

		// used to go to single specific option page
		public void GoToPage<T>()
			where T : OptionsPageViewModelBase
		{
			if (Items == null)
				return;

			// Unlike GetPage, this keeps looping after a match. Each matching top-level branch
			// marks its node selected, and the last one becomes the current page.
			foreach (var itemViewModel in Items)
			{
				var page = FindPage<T>(itemViewModel);

				if (page != null)
					SelectedOptionsPageViewModel = page;
			}
		}

		public void OnSelectedItemChanged(System.Windows.RoutedPropertyChangedEventArgs<object?>? eventArgs)
		{
			// eventArgs is assumed non-null. Any NewValue that is not an OptionsItemViewModel
			// clears the selection, which still calls OnPageLeave on the old page.
			if (eventArgs!.NewValue is OptionsItemViewModel viewModel)
			{
				SelectedOptionsPageViewModel = viewModel.PageViewModel;
			}
			else
			{
				SelectedOptionsPageViewModel = null;
			}
		}

		public void Ok()
		{
			// Ok calls OnPageLeave once here and again in every SaveAll call, so the current page
			// sees several leave calls on one save.
			SelectedOptionsPageViewModel?.OnPageLeave();

			using (new WaitCursor())
			{
				var restartRequired = false;

				// A theme change gives no choice: the user is only informed, and a restart is
				// forced.
				if (_originalTheme != _visualsPageViewModel.Theme)
				{
					// theme changes still need to restart
					MessageBoxManager.ShowInfo(View as System.Windows.Window, Properties.Strings.MessageChangingThemeRequiresAutomaticRestart);
					restartRequired = true;
				}

				// The language check is skipped when the theme already forced a restart. In that
				// case the new language is saved without a prompt and applies after that same
				// restart.
				if (!restartRequired && _originalLanguage != _generalPageViewModel.LanguageSelected)
				{
					// Change Lang requires a restart
					if (MessageBoxManager.PromptYesNo(View as System.Windows.Window,
						Properties.Strings.MessageUpdateLanguageSettings, DialogTheming.Controls.MessageBoxResult.Yes) == DialogTheming.Controls.MessageBoxResult.Yes)
					{
						restartRequired = true;
					}
					else
					{
						// user said no to updating language, go back to general options
						SelectedOptionsPageViewModel = _generalPageViewModel;
						// Returning here saves nothing and leaves the dialog open on the general
						// page; the using block still disposes the WaitCursor.
						_generalPageViewModel.FocusLanguageComboBox();
						return;
					}
				}

				// All pages are saved before the data manager persists, so Save sees every page's
				// changes.
				SaveAll(Items);
				Root.DataManager.Save(restartRequired);

				if (restartRequired)
				{
					// The new instance is launched before this process terminates, with
					// -restartvaltalor on its command line.
					System.Diagnostics.Process.Start(App.ExecutablePath, "-restartvaltalor");

					Root.SafeTerminate(0, true);
				}

				// Reached whenever a restart is not required; it also runs after SafeTerminate if
				// that call returns.
				_window.Close();
			}
		}

		/// <summary>
		/// Cancel saves nothing and does not close the window; it only leaves the current page and
		/// records the cancellation.
		/// </summary>
		public void Cancel()
		{
			SelectedOptionsPageViewModel?.OnPageLeave();
			IsCancelled = true;
		}

		/// <summary>
		/// Saves in post-order: each node's children are saved before the node's own page.
		/// </summary>
		private void SaveAll(System.Collections.Generic.IEnumerable<OptionsItemViewModel> items)
		{
			// Runs on every recursive call, not once per save, so OnPageLeave must tolerate
			// repeated calls.
			SelectedOptionsPageViewModel?.OnPageLeave();

			// loop all children
			foreach (var item in items)
			{
				// Leaf nodes may have null Items; only non-null child lists are walked.
				if (item.Items != null)
					SaveAll(item.Items);

				item.PageViewModel?.Save();
			}
		}

		public override void AttachView(object view, object? context = null)
		{
			base.AttachView(view, context);

			// Clears any application-wide cursor override so the dialog shows normal cursors once
			// its view is attached.
			System.Windows.Input.Mouse.OverrideCursor = null;

			// Stored for Ok to close; when the view is not a Window, the method stops here and
			// nothing else is set up.
			_window = View as System.Windows.Window;

			if (_window == null)
				return;

			// Collapses the minimize and maximize buttons on themed windows only.
			if (view is DialogTheming.Controls.ThemedWindow themedWindow)
				themedWindow.MinMaxVisibility = System.Windows.Visibility.Collapsed;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Drops the window reference so the closed window is not kept alive by this view
			// model.
			_window = null!;

			// The page gets one more leave call here, even when Ok or Cancel already made one.
			SelectedOptionsPageViewModel?.OnPageLeave();

			// Static call, so it clears event state shared by all options pages, not only this
			// dialog's pages.
			OptionsPageViewModelBase.ClearEvents();

			// the dialog colours the dialog theme page showed as a preview give way to the saved ones (OK saved them; Cancel or the close box did not)
			App.UpdateDialogColorsFromSettings(true);
		}
	}
}
