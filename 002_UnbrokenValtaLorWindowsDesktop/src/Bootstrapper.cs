/*
 * Configures Caliburn.Micro for a WPF desktop app and replaces its view construction with a
 * resolver that loads XAML files from theme folders on disk at runtime. The constructor runs the
 * framework setup and installs GetOrCreateView as the view factory. OnStartup sets integration
 * callbacks, prepares the configured theme, then shows the main view model. Startup, shutdown and
 * pause views are chosen by falling back from the sidebar's selected platform, category or
 * playlist, to the playing game's platform, to a Default file. Other views come from the
 * configured theme's Views folder, then the Default theme, then the IoC container or direct
 * construction, and every themed file is parsed by LoadXamlView.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Controls.ThemeHelpers;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop
{
	public class Bootstrapper : BootstrapperBase
	{
		/// <summary>
		/// Holds the startup theme name last passed to App.CopyStartupThemeXaml, so the copy runs
		/// again only when the setting changes. Startup and shutdown views share it, so a copy made
		/// for one is not repeated for the other.
		/// </summary>
		private static string m_CopiedStartupTheme;
		/// <summary>
		/// Same role as m_CopiedStartupTheme, but for the pause theme and App.CopyPauseThemeXaml.
		/// </summary>
		private static string copiedPauseTheme;

		public Bootstrapper()
			: base(useApplication: true)
		{
			Initialize();

			// Routes every view Caliburn needs through GetOrCreateView instead of its default
			// instantiation.
			Caliburn.Micro.ViewLocator.GetOrCreateViewType = GetOrCreateView;
			// A view model under the ViewModels namespace maps to a View-suffixed type in either
			// Views namespace; for example, ViewModels.MainViewModel maps to Views.MainView, whose
			// simple name GetOrCreateView then matches on.
			Caliburn.Micro.ViewLocator.AddSubNamespaceMapping("Unbroken.ValtaLor.Windows.ViewModels", "Unbroken.ValtaLor.Windows.Views", "View");
			Caliburn.Micro.ViewLocator.AddSubNamespaceMapping("Unbroken.ValtaLor.Windows.ViewModels", "Unbroken.ValtaLor.Windows.Desktop.Views", "View");
		}

		/// <summary>
		/// Limits the assemblies Caliburn scans for views and view models to this executable and
		/// the one that defines WpfTools.
		/// </summary>
		protected override IEnumerable<Assembly> SelectAssemblies()
		{
			return new[]
			{
				Assembly.GetExecutingAssembly(),
				Assembly.GetAssembly(typeof(WpfTools))
			};
		}

		protected override void OnStartup(object sender, StartupEventArgs e)
		{
			// Static callbacks are assigned here, before the root view is requested.
			Unbroken.ValtaLor.Integrations.RetroAchievements.RetroAchievements.ExtractionAction = App.ExtractFileToTempLocation;

			Unbroken.ValtaLor.Windows.Controls.CloudSyncIndicator.CloudConnectionAction = MenuActions.CloudConnectMenuAction.Go;
			// Theme plugins are loaded and the theme XAML is copied before DisplayRootViewFor asks
			// GetOrCreateView for the main view.
			App.LoadThemePlugins(Root.DataManager.Settings.Theme);
			App.CopyThemeXaml(Root.DataManager.Settings.Theme);

			//Request the root view
			DisplayRootViewFor<ViewModels.MainViewModel>();
		}

		/// <summary>
		/// Builds the pause screen from the configured pause theme. Each candidate name passes
		/// through CoerceValidFileName and gets ".xaml" added, and the first file that exists is
		/// loaded.
		/// </summary>
		private static UIElement CreatePauseView()
		{
			var pauseTheme = Root.DataManager.Settings.PauseTheme;
			// Copies the pause theme XAML only when the setting differs from the last copied
			// value.
			if (copiedPauseTheme != pauseTheme)
			{
				App.CopyPauseThemeXaml(pauseTheme);
				copiedPauseTheme = pauseTheme;
			}

			var themeFolder = Path.Combine(NamingHelper.RootFolder, "PauseThemes", pauseTheme);

			string platformName;
			string xamlPath;
			// If the main view model or its sidebar is null, every filter branch is skipped and
			// lookup goes straight to the playing game's platform.
			var sideBarViewModel = App.MainViewModel?.SideBarViewModel;
			// For a platform filter, the platform's name is tried first, then its ScrapeAs value;
			// for example, a platform named "Console A" with ScrapeAs "Console B" tries "Console
			// A.xaml" and then "Console B.xaml".
			if (sideBarViewModel?.SelectedFilterType == FilterTypes.Platform)
			{
				// SelectedFilterValue is used as the key into Platforms; an unknown key skips this
				// branch.
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.Platforms.TryGetValue(sideBarViewModel.SelectedFilterValue, out var selectedPlatform))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.Name) + ".xaml");
					if (File.Exists(xamlPath))
						return LoadXamlView(xamlPath);
					if (!String.IsNullOrWhiteSpace(selectedPlatform.ScrapeAs))
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.ScrapeAs) + ".xaml");
						if (File.Exists(xamlPath))
							return LoadXamlView(xamlPath);
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.PlatformCategory)
			{
				// For a category filter, the category's own file is tried, then the platform
				// resolved from the category or its parents, then that platform's ScrapeAs.
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.PlatformCategories.TryGetValue(sideBarViewModel.SelectedFilterValue, out PlatformCategory selectedCategory))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedCategory.Name) + ".xaml");
					if (File.Exists(xamlPath))
						return LoadXamlView(xamlPath);
                    var actualPlatformFromThisOrParents = selectedCategory.GetActualPlatformFromThisOrParents();
					if (actualPlatformFromThisOrParents != null)
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.Name) + ".xaml");
						if (File.Exists(xamlPath))
							return LoadXamlView(xamlPath);
						if (!String.IsNullOrWhiteSpace(actualPlatformFromThisOrParents.ScrapeAs))
						{
							xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.ScrapeAs) + ".xaml");
							if (File.Exists(xamlPath))
								return LoadXamlView(xamlPath);
						}
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.Playlists)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue))
				{
					// Playlists are matched by Name through a linear scan, so when names repeat,
					// the first match wins.
					var selectedPlaylist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == sideBarViewModel.SelectedFilterValue);
					if (selectedPlaylist != null)
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlaylist.Name) + ".xaml");
						// The nested negated checks give the same order as the category branch:
						// playlist name, resolved platform name, ScrapeAs.
						if (!File.Exists(xamlPath))
						{
							var actualPlatform = selectedPlaylist.GetActualPlatformFromThisOrParents();
							if (actualPlatform != null)
							{
								xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.Name) + ".xaml");
								if (!File.Exists(xamlPath))
								{
									if (!String.IsNullOrWhiteSpace(actualPlatform.ScrapeAs))
									{
										xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.ScrapeAs) + ".xaml");
										if (File.Exists(xamlPath))
											return LoadXamlView(xamlPath);
									}
								}
								else
								{
									return LoadXamlView(xamlPath);
								}
							}
						}
						else
						{
							return LoadXamlView(xamlPath);
						}
					}
				}
			}

			// Reached when no filter file was found: tries the platform of the game being played,
			// then Default.xaml in the chosen theme, then Default.xaml in the Default pause theme.
			platformName = App.MainViewModel?.GameBeingPlayed?.Platform;
			if (!String.IsNullOrEmpty(platformName) && File.Exists(xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(platformName) + ".xaml")))
				return LoadXamlView(xamlPath);
			if (!File.Exists(xamlPath = Path.Combine(themeFolder, "Default.xaml")))
			{
				if (!File.Exists(xamlPath = Path.Combine(NamingHelper.RootFolder, "PauseThemes", "Default", "Default.xaml")))
					return new TextBlock { Text = String.Format(CultureInfo.CurrentCulture, "Cannot create PauseView.") };
				return LoadXamlView(xamlPath);
			}
			return LoadXamlView(xamlPath);
		}

		/// <summary>
		/// Same lookup chain as CreatePauseView, but under StartupThemes with the startup theme
		/// setting.
		/// </summary>
		private static UIElement CreateStartupView()
		{
			var startupTheme = Root.DataManager.Settings.StartupTheme;
			if (m_CopiedStartupTheme != startupTheme)
			{
				App.CopyStartupThemeXaml(startupTheme);
				m_CopiedStartupTheme = startupTheme;
			}
			var themeFolder = Path.Combine(NamingHelper.RootFolder, "StartupThemes", startupTheme);

			string platformName;
			string xamlPath;
			var sideBarViewModel = App.MainViewModel?.SideBarViewModel;
			if (sideBarViewModel?.SelectedFilterType == FilterTypes.Platform)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.Platforms.TryGetValue(sideBarViewModel.SelectedFilterValue, out var selectedPlatform))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.Name) + ".xaml");
					if (File.Exists(xamlPath))
						return LoadXamlView(xamlPath);
					if (!String.IsNullOrWhiteSpace(selectedPlatform.ScrapeAs))
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.ScrapeAs) + ".xaml");
						if (File.Exists(xamlPath))
							return LoadXamlView(xamlPath);
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.PlatformCategory)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.PlatformCategories.TryGetValue(sideBarViewModel.SelectedFilterValue, out PlatformCategory selectedCategory))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedCategory.Name) + ".xaml");
					// The check is inverted compared with the pause version, but the order is the
					// same: category file, resolved platform, then its ScrapeAs.
					if (!File.Exists(xamlPath))
					{
                        var actualPlatformFromThisOrParents = selectedCategory.GetActualPlatformFromThisOrParents();
						if (actualPlatformFromThisOrParents != null)
						{
							xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.Name) + ".xaml");
							if (File.Exists(xamlPath))
								return LoadXamlView(xamlPath);
							if (!String.IsNullOrWhiteSpace(actualPlatformFromThisOrParents.ScrapeAs))
							{
								xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.ScrapeAs) + ".xaml");
								if (File.Exists(xamlPath))
									return LoadXamlView(xamlPath);
							}
						}
					}
					else
					{
						return LoadXamlView(xamlPath);
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.Playlists)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue))
				{
					var selectedPlaylist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == sideBarViewModel.SelectedFilterValue);
					if (selectedPlaylist != null)
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlaylist.Name) + ".xaml");
						if (!File.Exists(xamlPath))
						{
							var actualPlatform = selectedPlaylist.GetActualPlatformFromThisOrParents();
							if (actualPlatform != null)
							{
								xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.Name) + ".xaml");
								if (!File.Exists(xamlPath))
								{
									if (!String.IsNullOrWhiteSpace(actualPlatform.ScrapeAs))
									{
										xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.ScrapeAs) + ".xaml");
										if (File.Exists(xamlPath))
											return LoadXamlView(xamlPath);
									}
								}
								else
								{
									return LoadXamlView(xamlPath);
								}
							}
						}
						else
						{
							return LoadXamlView(xamlPath);
						}
					}
				}
			}

			// Same fallback as the pause view: game platform, theme Default.xaml, then the Default
			// startup theme.
			platformName = App.MainViewModel?.GameBeingPlayed?.Platform;
			if (!String.IsNullOrEmpty(platformName) && File.Exists(xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(platformName) + ".xaml")))
				return LoadXamlView(xamlPath);
			if (!File.Exists(xamlPath = Path.Combine(themeFolder, "Default.xaml")))
			{
				if (!File.Exists(xamlPath = Path.Combine(NamingHelper.RootFolder, "StartupThemes", "Default", "Default.xaml")))
					return new TextBlock { Text = String.Format(CultureInfo.CurrentCulture, "Cannot create StartupView.") };
				return LoadXamlView(xamlPath);
			}
			return LoadXamlView(xamlPath);
		}

		/// <summary>
		/// Uses the startup theme folder and copy state, but every candidate name ends in "
		/// Shutdown.xaml"; for example, a selected platform "Console A" tries "Console A
		/// Shutdown.xaml".
		/// </summary>
		private static UIElement CreateShutdownView()
		{
			var startupTheme = Root.DataManager.Settings.StartupTheme;
			if (m_CopiedStartupTheme != startupTheme)
			{
				App.CopyStartupThemeXaml(startupTheme);
				m_CopiedStartupTheme = startupTheme;
			}
			var themeFolder = Path.Combine(NamingHelper.RootFolder, "StartupThemes", startupTheme);

			string platformName;
			string xamlPath;
			var sideBarViewModel = App.MainViewModel?.SideBarViewModel;
			if (sideBarViewModel?.SelectedFilterType == FilterTypes.Platform)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.Platforms.TryGetValue(sideBarViewModel.SelectedFilterValue, out var selectedPlatform))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.Name) + " Shutdown.xaml");
					if (File.Exists(xamlPath))
						return LoadXamlView(xamlPath);
					if (!String.IsNullOrWhiteSpace(selectedPlatform.ScrapeAs))
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlatform.ScrapeAs) + " Shutdown.xaml");
						if (File.Exists(xamlPath))
							return LoadXamlView(xamlPath);
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.PlatformCategory)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue) && Root.DataManager.PlatformCategories.TryGetValue(sideBarViewModel.SelectedFilterValue, out PlatformCategory selectedCategory))
				{
					xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedCategory.Name) + " Shutdown.xaml");
					if (File.Exists(xamlPath))
						return LoadXamlView(xamlPath);
                    var actualPlatformFromThisOrParents = selectedCategory.GetActualPlatformFromThisOrParents();
					if (actualPlatformFromThisOrParents != null)
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.Name) + " Shutdown.xaml");
						if (File.Exists(xamlPath))
							return LoadXamlView(xamlPath);
						if (!String.IsNullOrWhiteSpace(actualPlatformFromThisOrParents.ScrapeAs))
						{
							xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatformFromThisOrParents.ScrapeAs) + " Shutdown.xaml");
							if (File.Exists(xamlPath))
								return LoadXamlView(xamlPath);
						}
					}
				}
			}
			else if (sideBarViewModel?.SelectedFilterType == FilterTypes.Playlists)
			{
				if (!String.IsNullOrEmpty(sideBarViewModel?.SelectedFilterValue))
				{
					var selectedPlaylist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == sideBarViewModel.SelectedFilterValue);
					if (selectedPlaylist != null)
					{
						xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(selectedPlaylist.Name) + " Shutdown.xaml");
						if (!File.Exists(xamlPath))
						{
							var actualPlatform = selectedPlaylist.GetActualPlatformFromThisOrParents();
							if (actualPlatform != null)
							{
								xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.Name) + " Shutdown.xaml");
								if (!File.Exists(xamlPath))
								{
									if (!String.IsNullOrWhiteSpace(actualPlatform.ScrapeAs))
									{
										xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(actualPlatform.ScrapeAs) + " Shutdown.xaml");
										if (File.Exists(xamlPath))
											return LoadXamlView(xamlPath);
									}
								}
								else
								{
									return LoadXamlView(xamlPath);
								}
							}
						}
						else
						{
							return LoadXamlView(xamlPath);
						}
					}
				}
			}

			platformName = App.MainViewModel?.GameBeingPlayed?.Platform;
			if (!String.IsNullOrEmpty(platformName) && File.Exists(xamlPath = Path.Combine(themeFolder, NamingHelper.CoerceValidFileName(platformName) + " Shutdown.xaml")))
				return LoadXamlView(xamlPath);
			// Falls back to "Default Shutdown.xaml" in the chosen theme, then in the Default
			// startup theme, and otherwise returns an error TextBlock.
			if (!File.Exists(xamlPath = Path.Combine(themeFolder, "Default Shutdown.xaml")))
			{
				if (File.Exists(xamlPath = Path.Combine(NamingHelper.RootFolder, "StartupThemes", "Default", "Default Shutdown.xaml")))
					return LoadXamlView(xamlPath);
				return new TextBlock { Text = String.Format(CultureInfo.CurrentCulture, "Cannot create StartupView.") };
			}
			return LoadXamlView(xamlPath);
		}

		/// <summary>
		/// Factory Caliburn calls with the located view type. Returns null when settings are not
		/// loaded yet or the type is null; otherwise it always returns some UIElement.
		/// </summary>
		static UIElement GetOrCreateView(Type config)
		{
			if (Root.DataManager?.Settings != null && config != null)
			{
				// Matches on the simple type name, so any type named StartupView, ShutdownView or
				// PauseView, in any namespace, goes to the themed creators.
				switch (config.Name)
				{
					case "StartupView":
						return CreateStartupView();
					case "ShutdownView":
						return CreateShutdownView();
					case "PauseView":
						return CreatePauseView();
				}
				// A configured theme whose folder is missing under LBThemes is treated as
				// "Default".
				var theme = Root.DataManager.Settings.Theme;
				if (!Directory.Exists(Path.Combine(NamingHelper.RootFolder, "LBThemes", theme)))
					theme = "Default";
				string resultBundleSelector;
				resultBundleSelector = GetThemeViewPath(theme, config.Name);
				if (File.Exists(resultBundleSelector))
				{
					// The main view file is checked as plain text for the LicenseText binding and
					// for a License button declared as either Name or x:Name. The match is exact,
					// including the trailing space after the attribute, so different spacing or
					// attribute order fails the check.
					if (config.Name == "MainView")
					{
						var xamlTask = File.ReadAllText(resultBundleSelector);
						if (!(xamlTask.Contains("{Binding LicenseText}") && (xamlTask.Contains("<Button Name=\"License\" ") || xamlTask.Contains("<Button x:Name=\"License\" "))))
						{
							// SplashForm is a Windows Forms form, so Invoke runs the close and
							// dispose on the thread that owns it before the error box is shown and
							// the process is ended.
							App.SplashForm?.Invoke(new System.Windows.Forms.MethodInvoker(() =>
							{
								App.SplashForm?.Close();
								App.SplashForm?.Dispose();
								App.SplashForm = null;
							}));
							MessageBoxHelper.ShowError(null, Strings.ErrorDoNotRemoveLicensingText);
							Root.SafeTerminate(0, true);
						}
					}

					// If the theme file fails to parse, the error is reported asynchronously and
					// lookup continues to the Default theme's copy of the view.
					try
					{
						return LoadXamlView(resultBundleSelector);
					}
					catch (Exception ex)
					{
						// old formats and resources that fail to open using newest Xaml parser
						Threading.Queue(() =>
						{
							// Waits two seconds on the queued work, then shows the message back on
							// the dispatcher at Input priority, so this method is not blocked.
							Thread.Sleep(2000);
							Threading.Invoke(() =>
							{
								System.Windows.Forms.MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.ErrorOccurredParsingView, config.Name, ex));
							}, DispatcherPriority.Input);
						});
					}
				}
				else if (config == typeof(Views.PlatformFiltersDetailsView))
				{
					return GetOrCreateView(typeof(Views.GameDetailsView));
				}

				// When the theme is already "Default", this checks the same path again; either
				// way, the IoC and constructor fallbacks follow.
				resultBundleSelector = GetThemeViewPath("Default", config.Name);
				if (File.Exists(resultBundleSelector))
					return LoadXamlView(resultBundleSelector);

				// Prefers a view instance registered in the container; InitializeComponent wires
				// up the view's compiled markup.
				var instance = IoC.GetAllInstances(config)?.FirstOrDefault();
				if (instance is UIElement view)
				{
					ViewLocator.InitializeComponent(view);
					return view;
				}

				// Constructs the type directly only when it is a concrete UIElement with a usable
				// parameterless constructor.
				if (!config.IsInterface && !config.IsAbstract && typeof(UIElement).IsAssignableFrom(config))
				{
					view = (UIElement)Activator.CreateInstance(config);
					ViewLocator.InitializeComponent(view);
					return view;
				}

				return new TextBlock { Text = String.Format(CultureInfo.CurrentCulture, "Cannot create {0}.", config.FullName) };
			}

			return null;
		}

		/// <summary>
		/// For example, theme "Dark" and view "MainView" give
		/// RootFolder\LBThemes\Dark\Views\MainView.xaml.
		/// </summary>
		static string GetThemeViewPath(string theme, string viewName) => Path.Combine(NamingHelper.RootFolder, "LBThemes", theme, "Views", viewName + ".xaml");

		/// <summary>
		/// Reads a XAML file, rewrites path placeholders and namespace names in its text, then
		/// parses it. Parse or cast failures are thrown to the caller.
		/// </summary>
		static UIElement LoadXamlView(string xamlPath)
		{
			var xaml = File.ReadAllText(xamlPath);
			xaml = xaml.Replace("VALTALOR_ROOT_FOLDER", "file:///" + NamingHelper.RootFolder.Replace('\\', '/'));
			// Maps namespace names to their current forms. Already-current names contain neither
			// search string, so running these replacements again changes nothing.
			xaml = xaml.Replace("Unbroken.ValtaLor.Desktop", "Unbroken.ValtaLor.Windows.Desktop");
			xaml = xaml.Replace("Unbroken.ValtaLor.Wpf", "Unbroken.ValtaLor.Windows");
			xaml = xaml.Replace("pack://siteoforigin:,,,", "file:///" + NamingHelper.RootFolder.Replace('\\', '/'));
			// Starts at the parent of the file's folder and climbs until its parent is LBThemes;
			// for RootFolder\LBThemes\Dark\Views\MainView.xaml this stops at
			// RootFolder\LBThemes\Dark. For files outside LBThemes, the climb ends at the volume
			// root.
			var parentInfo = Directory.GetParent(Path.GetDirectoryName(xamlPath));
			while (parentInfo?.Parent != null && !parentInfo.Parent.Name.Equals("LBThemes", StringComparison.InvariantCultureIgnoreCase))
				parentInfo = parentInfo.Parent;
			var dir = parentInfo?.FullName;
			if (!String.IsNullOrWhiteSpace(dir))
				xaml = xaml.Replace("VALTALOR_THEME_FOLDER", "file:///" + dir.Replace('\\', '/').XmlEncode());

			// load xaml
			using var ms = new MemoryStream();
			// The writer buffers, so Flush is needed before the stream holds the text, and the
			// position must be reset to 0 before XamlReader reads from the start.
			using var sw = new StreamWriter(ms);
			sw.Write(xaml);
			sw.Flush();
			ms.Position = 0;
			// The cast throws if the XAML's root element is not a UIElement.
			return (UIElement)XamlReader.Load(ms);
		}
	}
}
