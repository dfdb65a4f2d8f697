using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.ColorSchemes;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop
{
	/// <summary>
	/// The WPF program: shows the splash form while the library loads, then lets the <see cref="Bootstrapper"/> show the main window.
	/// </summary>
	public partial class App : Application
	{
		private static System.Windows.Forms.NotifyIcon m_TaskbarIcon;
		private static ResourceDictionary m_DialogColors;
		private static readonly HashSet<string> m_LoadedThemePlugins = new(StringComparer.OrdinalIgnoreCase);
		private const string ProductName = "ValtaLor";
		private Bootstrapper m_Bootstrapper;

		public static MainViewModel MainViewModel { get; set; }

		public static Window MainView { get; set; }

		public static SplashForm SplashForm { get; set; }

		/// <summary>Automatic ROM imports: always there (the program tells it of the files it places); it watches only while the setting is on.</summary>
		public static Monitoring.GameDirectoryMonitor GameDirectoryMonitor { get; set; } = new Monitoring.GameDirectoryMonitor();

		public static FileBridge FileBridge { get; } = new FileBridge();

		public static string ErrorHeader => Strings.MessageFollowingErrorsOccurred.TrimEnd(':');

		/// <summary>The running program's executable, which a restart starts again with -restartvaltalor.</summary>
		public static string ExecutablePath => typeof(App).Assembly.Location;

		public App()
		{
			if (Environment.GetCommandLineArgs().Skip(1).Contains("-restartvaltalor", StringComparer.OrdinalIgnoreCase))
				WaitForRestartingProcess();

			ShowSplashForm();

			// the library: settings, platforms, games, playlists
			Root.DataManager = new Unbroken.ValtaLor.Windows.Data.DataManager();

			if (Root.DataManager.Settings.EnableRomAutoImports == true)
				GameDirectoryMonitor.StartWatching();

			if (Root.DataManager.Settings.AlwaysShowSystemTrayIcon)
				CreateTaskbarIcon();

			// Caliburn hooks the Startup event here; its OnStartup shows MainViewModel
			m_Bootstrapper = new Bootstrapper();
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			CloseSplashForm();
			StartAutomaticImports();
			Threading.Queue(Unbroken.ValtaLor.Windows.Data.StartupAppSettings.StartAll);
		}

		// Once the main window shows: the games the ROM folder watcher adds are announced and get their metadata and media in the
		// background, the stores' automatic imports run, and a library that never chose about automatic ROM imports is told of them once.
		private static void StartAutomaticImports()
		{
			Monitoring.GameDirectoryMonitor.GamesImported += (platforms, games, results) =>
			{
				MainViewModel?.SideBarViewModel?.Repopulate(true, true, platformEmulatorMapsChanged: true);
				Notifications.NotificationCenter.SendAutomaticRomImportNotification(platforms, games.Count, results);
				new MenuActions.DownloadMetadataAndMediaMenuAction(games.ToList()).OnSelect(true);
			};

			if (Root.DataManager.Settings.EnableRomAutoImports == null)
			{
				Root.DataManager.Settings.EnableRomAutoImports = false;
				Root.DataManager.Save(Unbroken.ValtaLor.Windows.Data.DataFile.Settings);
				Notifications.NotificationCenter.SendAutomaticRomImportFeatureNotification();
			}

			// Manage Storefronts' "Enable automatic imports on startup" (on until it is unchecked)
			if (Root.DataManager.Settings.EnableAutomatedImports == false)
				return;

			Threading.Queue(() =>
			{
				try
				{
					Processes.AutomaticImports.Run();
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex);
				}
			});
		}

		protected override void OnExit(ExitEventArgs e)
		{
			GameDirectoryMonitor?.StopWatching();
			CloseTaskbarIcon();
			base.OnExit(e);
		}

		/// <summary>A restart: waits (at most half a minute) for the program that started this one to end, so that it no longer holds the library.</summary>
		private static void WaitForRestartingProcess()
		{
			using var current = System.Diagnostics.Process.GetCurrentProcess();
			foreach (var process in System.Diagnostics.Process.GetProcessesByName(current.ProcessName))
			{
				using (process)
				{
					if (process.Id != current.Id)
						process.WaitForExit(30000);
				}
			}
		}

		private static void ShowSplashForm()
		{
			using var shown = new ManualResetEventSlim();
			var thread = new Thread(() =>
			{
				SplashForm = new SplashForm();
				SplashForm.Shown += (s, e) => shown.Set();
				System.Windows.Forms.Application.Run(SplashForm);
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			shown.Wait();
		}

		private static void CloseSplashForm()
		{
			var splashForm = SplashForm;
			if (splashForm == null || splashForm.IsDisposed)
				return;
			splashForm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
			{
				splashForm.Close();
				splashForm.Dispose();
			}));
			SplashForm = null;
		}

		/// <summary>
		/// Shows a message as a balloon of the system tray icon.
		/// </summary>
		public static void ShowNotification(string message)
		{
			Threading.Invoke(() =>
			{
				CreateTaskbarIcon();
				m_TaskbarIcon.ShowBalloonTip(5000, ProductName, message, System.Windows.Forms.ToolTipIcon.Info);
			});
		}

		public static void CreateTaskbarIcon()
		{
			if (m_TaskbarIcon != null)
				return;
			m_TaskbarIcon = new System.Windows.Forms.NotifyIcon
			{
				Icon = Unbroken.ValtaLor.Windows.Properties.Resources.ValtaLor,
				Text = ProductName,
				Visible = true
			};
			m_TaskbarIcon.DoubleClick += (s, e) =>
			{
				if (MainView == null)
					return;
				MainView.Show();
				if (MainView.WindowState == WindowState.Minimized)
					SystemCommands.RestoreWindow(MainView);
				MainView.Activate();
				// the icon stood for the hidden window only, unless Options › System Tray always shows it
				if (!Root.DataManager.Settings.AlwaysShowSystemTrayIcon)
					MainView.Dispatcher.BeginInvoke(new Action(CloseTaskbarIcon));
			};
		}

		public static void CloseTaskbarIcon()
		{
			if (m_TaskbarIcon == null)
				return;
			m_TaskbarIcon.Visible = false;
			m_TaskbarIcon.Dispose();
			m_TaskbarIcon = null;
		}

		/// <summary>
		/// Applies the dialog colours to the application's resources (the dialogs' brushes look them up by key).
		/// </summary>
		public static void UpdateDialogColors(Color accentColor, Color highlightColor, Color backgroundColor, Color borderColor, Color foregroundColor, float contrastMultiplier)
		{
			var scheme = new ColorScheme
			{
				AccentColor = accentColor,
				HighlightColor = highlightColor,
				BackgroundColor = backgroundColor,
				BorderColor = borderColor,
				ForegroundColor = foregroundColor,
				ContrastMultiplier = contrastMultiplier
			};
			var resources = Current?.Resources;
			if (resources == null)
				return;
			var dictionary = scheme.GetResourceDictionary();
			if (m_DialogColors != null)
				resources.MergedDictionaries.Remove(m_DialogColors);
			resources.MergedDictionaries.Add(dictionary);
			m_DialogColors = dictionary;
		}

		public static void UpdateDialogColorsFromSettings(bool force = false)
		{
			if (m_DialogColors != null && !force)
				return;
			var settings = Root.DataManager.Settings;
			UpdateDialogColors(
				ColorHelper.ConvertColor(settings.DialogAccentColor),
				ColorHelper.ConvertColor(settings.DialogHighlightColor),
				ColorHelper.ConvertColor(settings.DialogBackgroundColor),
				ColorHelper.ConvertColor(settings.DialogBorderColor),
				ColorHelper.ConvertColor(settings.DialogForegroundColor),
				settings.DialogContrastMultiplier);
		}

		/// <summary>
		/// Loads the assemblies of a theme's Plugins folder, so that its views can use their controls.
		/// </summary>
		public static void LoadThemePlugins(string theme)
		{
			var folder = Path.Combine(NamingHelper.RootFolder, "LBThemes", theme ?? "Default", "Plugins");
			if (!Directory.Exists(folder))
				return;
			foreach (var file in Directory.GetFiles(folder, "*.dll"))
			{
				if (!m_LoadedThemePlugins.Add(file))
					continue;
				try
				{
					Assembly.LoadFrom(file);
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex);
				}
			}
		}

		/// <summary>
		/// Writes the Default theme's views; see <see cref="ThemeXaml"/>.
		/// </summary>
		public static void CopyThemeXaml(string theme) => ThemeXaml.WriteDefaultTheme(NamingHelper.RootFolder);

		public static void CopyPauseThemeXaml(string theme) => ThemeXaml.WriteDefaultPauseTheme(NamingHelper.RootFolder);

		public static void CopyStartupThemeXaml(string theme) => ThemeXaml.WriteDefaultStartupTheme(NamingHelper.RootFolder);

		/// <summary>
		/// Extracts an archived ROM into the temporary folder and returns the path of the largest file in it (the game itself).
		/// </summary>
		public static string ExtractFileToTempLocation(string archivePath)
		{
			var folder = Path.Combine(Path.GetTempPath(), "ValtaLor", Path.GetFileNameWithoutExtension(archivePath));
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			if (string.Equals(Path.GetExtension(archivePath), ".zip", StringComparison.OrdinalIgnoreCase))
				ZipFile.ExtractToDirectory(archivePath, folder);
			else
				SevenZip.Extract(archivePath, folder);
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.OrderByDescending(f => new FileInfo(f).Length)
				.FirstOrDefault();
		}
	}
}
