using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;
using Unbroken.ValtaLor.Windows.GameControllers;
using Unbroken.ValtaLor.Data;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The handlers that the renamed halves of MainViewModel (.2 constructor, .4 AttachView and update check, .5 window events)
/// subscribe or call but that exist in none of them, written from what their call sites do.
/// </summary>
public sealed partial class MainViewModel
{
    private bool m_ShowUpdateProgress;
    private PauseViewModel m_PauseViewModel;
    private bool m_WelcomeShown;
    private NotificationList m_NotificationList;
    private bool m_MusicPausedForGame;
    private Process m_SuspendedProcess;

    #region Start

    /// <summary>Writes the library's Data folder as it was loaded to a backup, Backups/ValtaLor Data Backup &lt;date&gt;.zip, once a day (the .2 constructor's last steps).</summary>
    private void BackUpDataOncePerDay()
    {
        try
        {
            var dataFolder = Path.Combine(NamingHelper.RootFolder, "Data");
            if (!Directory.Exists(dataFolder))
                return;
            var backupFile = Path.Combine(NamingHelper.RootFolder, "Backups", "ValtaLor Data Backup " + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + DataBackup.Extension);
            if (File.Exists(backupFile))
                return;
            SevenZip.CreateArchive(backupFile, dataFolder, "*");
        }
        catch (Exception ex)
        {
            Root.Logging.PublishIgnoredException(ex);
        }
    }

    /// <summary>Looks for a new version in the background when the settings ask for it (null means yes).</summary>
    private void CheckForUpdatesIfEnabled()
    {
        if (Root.DataManager.Settings.CheckForUpdates ?? true)
            CheckForUpdates(false, false, false);
    }

    #endregion

    #region Games being played

    private void OnCurrentGameEmulatorLaunching(object sender, EventArgs e)
    {
        if (sender is Game game)
        {
            GameBeingPlayed = game;
            EmulatorBeingRun = (e as GameLaunchEventArgs)?.Emulator;
            ExeBeingRun = game.ApplicationPath;
            SteamBeingRun = game.HasSteamAppId(out _, true);
        }
        m_MusicPausedForGame = Music.IsPlaying;
        Music.Pause();
        MinimizeForGameLaunch(sender, e);
    }

    private void OnCurrentGameEmulatorStopped(object sender, EventArgs e)
    {
        if (m_PauseViewModel != null)
            Threading.Invoke(GamePause);
        RestoreAfterGameExit(sender, e);
        GameBeingPlayed = null;
        EmulatorBeingRun = null;
        ExeBeingRun = null;
        SteamBeingRun = false;
        if (m_MusicPausedForGame)
        {
            m_MusicPausedForGame = false;
            Music.Play();
        }

        // the details show the play count, last played and play time the game got (the clock adds the play time when this event is done)
        Application.Current?.Dispatcher.BeginInvoke(new Action(() => ContentViewModel?.RefreshGameDetails()), DispatcherPriority.Background);
    }

    /// <summary>
    /// Whether the pause key may open the pause screen: a game started from here is running, and the pause screen is on for it
    /// (the game's own pause settings when they override, a premium setting, else its emulator's).
    /// </summary>
    public bool GamePauseValid()
    {
        var process = GameBase.LaunchingProcess;
        var game = GameBeingPlayed;
        return game != null && process != null && !process.HasExited
            && (game.OverrideDefaultPauseScreenSettings && Root.IsValtaLorPremium ? game.UsePauseScreen : EmulatorBeingRun?.UsePauseScreen ?? true);
    }

    [DllImport("ntdll.dll")]
    private static extern int NtSuspendProcess(IntPtr process);

    [DllImport("ntdll.dll")]
    private static extern int NtResumeProcess(IntPtr process);

    /// <summary>
    /// Opens the pause screen over the running game, muting it (Options › Game Pause), suspending its process and forcing the pause window
    /// to the front (as its pause settings say, chosen as in GamePauseValid), or closes it, resuming and unmuting the game, when it is open.
    /// </summary>
    public void GamePause()
    {
        if (m_PauseViewModel != null)
        {
            var open = m_PauseViewModel;
            ResumePausedGame();
            var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == open);
            window?.Close();
            return;
        }

        if (!GamePauseValid())
            return;

        GameTimeTracker.Pause();
        if (Root.DataManager.Settings.PauseScreenMuting)
            AudioManager.MuteIfNeeded();
        var game = GameBeingPlayed;
        if (game.OverrideDefaultPauseScreenSettings && Root.IsValtaLorPremium ? game.SuspendProcessOnPause : EmulatorBeingRun?.SuspendProcessOnPause == true)
        {
            m_SuspendedProcess = GameBase.LaunchingProcess;
            if (m_SuspendedProcess != null)
                NtSuspendProcess(m_SuspendedProcess.Handle);
        }
        var model = m_PauseViewModel = new PauseViewModel(game);
        new WindowManager().ShowWindow(model);

        // the pause window closed by itself (its close box, Alt+F4, the front end closing) resumes the game as well
        var shown = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == model);
        if (shown != null)
            shown.Closed += (sender, e) =>
            {
                if (m_PauseViewModel == model)
                    ResumePausedGame();
            };

        // forceful pause screen activation (the game's or its emulator's pause settings, chosen as in GamePauseValid): the pause window in front of the game and active
        if (shown != null && (game.OverrideDefaultPauseScreenSettings && Root.IsValtaLorPremium ? game.ForcefulPauseScreenActivation : EmulatorBeingRun?.ForcefulPauseScreenActivation == true))
        {
            shown.Topmost = true;
            shown.Activate();
        }
    }

    /// <summary>The pause screen is done with: the game's process resumed, its sound unmuted and its play-time clock going on.</summary>
    private void ResumePausedGame()
    {
        m_PauseViewModel = null;
        if (m_SuspendedProcess != null)
            NtResumeProcess(m_SuspendedProcess.Handle);
        m_SuspendedProcess = null;
        AudioManager.UnmuteIfNeeded();
        GameTimeTracker.Resume();
    }

    /// <summary>Once the window is in place at start: the welcome window on a new install, and the add-games dialog while the library has no games.</summary>
    private void ShowWelcome()
    {
        if (m_WelcomeShown)
            return;
        m_WelcomeShown = true;
        if (Root.StateManager.IsNewInstall)
            WelcomeMenuAction.Go();
        if (Root.DataManager.Games.IsEmpty)
            WelcomeNoGamesMenuAction.Go();
    }

    /// <summary>New MAME high scores were sent: the badges and the details of the games may change.</summary>
    private void OnHighScoresUploaded()
    {
        Threading.Invoke(RefreshContentGameDetails);
        SideBarViewModel?.Repopulate(true, true, null);
    }

    #endregion

    #region Window

    public void Restore()
    {
        if (mainWindow == null)
            return;
        mainWindow.Show();
        if (mainWindow.WindowState == WindowState.Minimized)
            mainWindow.WindowState = Root.DataManager.Settings.FormMaximized is true ? WindowState.Maximized : WindowState.Normal;
        mainWindow.Activate();
    }

    public void Minimize()
    {
        if (mainWindow != null)
            mainWindow.WindowState = WindowState.Minimized;
    }

    public string NotificationsText => Strings.LabelNotifications.ToUpper(CultureInfo.CurrentCulture);

    /// <summary>
    /// The theme's Notifications button: opens the notification list under it. The list is made once and kept, as it
    /// follows the notifications raised and dismissed from then on; closing it marks them read.
    /// </summary>
    public void NotificationsDropDown()
    {
        if (m_NotificationList == null)
        {
            m_NotificationList = new NotificationList
            {
                Placement = PlacementMode.Bottom,
                PlacementTarget = ((FrameworkElement) View).FindName("NotificationsDropDown") as UIElement,
                StaysOpen = false,
            };
            m_NotificationList.Closed += (sender, e) => m_NotificationList.MarkAllRead();
        }
        m_NotificationList.IsOpen = true;
    }

    public string CloudText => Strings.LabelCloud.ToUpper(CultureInfo.CurrentCulture);

    /// <summary>The theme's Menu button: opens the main menu (Tools, View, help and about) under it.</summary>
    public void MenuDropDown()
    {
        using (new WaitCursor())
        {
            var menu = MainMenu.Instance;
            menu.Placement = PlacementMode.Bottom;
            menu.PlacementTarget = _MenuDropDownButton;
            menu.IsOpen = true;
        }
    }

    /// <summary>After the window is placed: give it the focus as soon as it is shown.</summary>
    private void ActivateWindowWhenShown()
    {
        if (mainWindow.IsVisible)
            Threading.PriorityQueue(ActivateWindow);
        else
            mainWindow.IsVisibleChanged += OnWindowIsVisibleChanged;
    }

    private void ActivateWindow()
    {
        Threading.Invoke(() => mainWindow?.Activate(), DispatcherPriority.Input);
    }

    /// <summary>After the details went back into the main window: show them again.</summary>
    private void ShowPoppedInGameDetails()
    {
        Threading.Invoke(() =>
        {
            NotifyOfPropertyChange(() => GameDetailsMinWidth);
            NotifyOfPropertyChange(() => GameDetailsWidth);
            NotifyOfPropertyChange(() => GameDetailsGridSplitterWidth);
            NotifyOfPropertyChange(() => GameDetailsVisibility);
            NotifyOfPropertyChange(() => GameDetailsView);
            RefreshContentGameDetails();
        });
    }

    private void OnWindowActivated(object sender, EventArgs e)
    {
        State.MainWindowActive = true;
        LastActivationTime = DateTime.Now;
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        if (!m_Exiting && Root.DataManager.Settings.CloseToSystemTray)
        {
            e.Cancel = true;
            SendToTray();
            return;
        }
        SaveLayoutAndSettings();
        Music.Stop();
    }

    private bool m_Exiting;
    private GameControllerPoller m_GameControllers;

    /// <summary>The game controllers' buttons act on the main window while it is the active one.</summary>
    private void StartGameControllerPolling()
    {
        m_GameControllers = new GameControllerPoller(status =>
        {
            if (State.MainWindowActive)
                Threading.Invoke(() => ProcessJoystickInput(status), DispatcherPriority.Input);
        });
        m_GameControllers.Start();
    }

    /// <summary>The window hides behind the system tray icon (a double-click on the icon shows it again).</summary>
    private void SendToTray()
    {
        App.CreateTaskbarIcon();
        mainWindow.Hide();
        NotificationCenter.SendSentToTrayNotification();
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        m_GameControllers?.Dispose();
        App.CloseTaskbarIcon();
        StartBigBoxIfAsked();
        Application.Current?.Shutdown();
    }

    private void OnWindowDragOver(object sender, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    /// <summary>Files dropped on the window are imported.</summary>
    private void OnWindowDrop(object sender, DragEventArgs e)
    {
        if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0)
        {
            e.Handled = true;
            Threading.Invoke(() => new MenuActions.ImportFromDragMenuAction(files).OnSelect(), DispatcherPriority.Input);
        }
    }

    /// <summary>After the window is attached: the background image of the current selection.</summary>
    private void ShowContentBackground()
    {
        Threading.Invoke(() => UpdateContentBackgroundImage(null));
    }

    /// <summary>
    /// Shows a background image behind the content; without one, the default background of the options (the selected game's
    /// box art blown up, the custom image, or the desktop wallpaper, as chosen), else none.
    /// </summary>
    public void UpdateContentBackgroundImage(string imagePath = null)
    {
        if (string.IsNullOrEmpty(imagePath))
            imagePath = GetDefaultBackgroundImagePath();
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            ContentBackgroundViewModel = null;
            return;
        }
        try
        {
            var image = BitmapFrame.Create(new Uri(imagePath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            image.Freeze();
            ContentBackgroundViewModel = new ContentBackgroundViewModel(image, null, imagePath, true);
        }
        catch (Exception ex)
        {
            Root.Logging.PublishIgnoredException(ex);
            ContentBackgroundViewModel = null;
        }
    }

    private string GetDefaultBackgroundImagePath()
    {
        var settings = Root.DataManager.Settings;
        if (settings.BackgroundBoxArt == true)
            return ContentViewModel?.SelectedItems.FirstOrDefault()?.Game?.GetActualFrontImages().FirstOrDefault();
        if (!string.IsNullOrEmpty(settings.BackgroundImage))
            return settings.BackgroundImage.GetFullPath();
        if (settings.BackgroundWallpaper == true)
            return Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "Wallpaper", null) as string;
        return null;
    }

    #endregion

    #region Updates

    /// <summary>
    /// The update check's answer: the new version on the first line and its download address on the second; an empty answer means up to date.
    /// </summary>
    private void OnUpdateCheckCompleted(object sender, DownloadStringCompletedEventArgs e)
    {
        var showProgress = m_ShowUpdateProgress;
        m_ShowUpdateProgress = false;
        Threading.Invoke(() =>
        {
            if (showProgress)
                WorkingViewModel.Hide();
            if (e.Error != null || e.Cancelled)
            {
                if (e.Error != null)
                    Root.Logging.PublishIgnoredException(e.Error);
                if (showProgress && e.Error != null)
                    MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorUpdateCheckFailed, e.Error.Message));
                return;
            }
            var lines = (e.Result ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            if (lines.Length >= 2 && lines[0] != Root.Version)
            {
                OnUpdateFound(lines[0], lines[1]);
                return;
            }
            if (showProgress)
                MessageBoxManager.ShowInfo(Strings.InfoUpdateCheckComplete);
        });
    }

    /// <summary>The user chose to download an update (the notification passes the version, then the address): the updater window downloads it, then its installer runs.</summary>
    private void DownloadAndInstallUpdate(string version, string url)
    {
        mainWindow?.Activate();
        var fileName = "ValtaLor-" + NamingHelper.CoerceValidFileName(version ?? "Update") + ".exe";
        var updater = new UpdaterViewModel(new Uri(url), fileName);
        if (new WindowManager().ShowDialog(updater) == true)
            RunInstaller(updater.FilePath);
    }

    private void InvokeCallback(Action callback) => callback?.Invoke();

    /// <summary>An update downloaded in the background: offer to install it now.</summary>
    private void OnUpdateDownloaded(string filePath, string version)
    {
        if (string.IsNullOrEmpty(filePath))
            return;
        Threading.Invoke(() =>
        {
            var text = (version ?? string.Empty).Contains("Beta") ? Strings.MessageNewBetaUpdateDownloaded : Strings.MessageNewOfficialUpdateDownloaded;
            if (MessageBoxManager.PromptYesNo(text, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                RunInstaller(filePath);
        }, DispatcherPriority.Input);
    }

    private void RunInstaller(string filePath)
    {
        try
        {
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }
        catch (Win32Exception ex)
        {
            MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorValtaLorSetup, ex.Message));
            return;
        }
        Close();
    }

    #endregion
}
