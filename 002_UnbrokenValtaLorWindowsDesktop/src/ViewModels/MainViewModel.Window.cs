using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

using Caliburn.Micro;

using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using Unbroken.ValtaLor.Properties;

#pragma warning disable CA1416

/// <summary>
/// The main ViewModel for everything ValtaLor. This is the one who runs the show.
/// </summary>
public sealed partial class MainViewModel : ViewModelBase, Plugins.Data.IValtaLorMainViewModel
{
    #region Event Handler Definitions

    /// <summary>
    /// The event that's fired when the main window changes size.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void OnWindowSizeChanged(
        object? sender,
        SizeChangedEventArgs? e)
    {
        Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Start");
        if (mainWindow!.ActualWidth >= 900.0D)
        {
            Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Before Set Side Bar Max Width to 800 Less");
            SideBarMaxWidth = mainWindow.ActualWidth - 800.0D;
        }
        else if (mainWindow.ActualWidth >= 200.0D)
        {
            Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Before Set Side Bar Max Width to 100 Less");
            SideBarMaxWidth = mainWindow.ActualWidth - 100.0D;
        }
        else
        {
            Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Before Set Side Bar Max Width to 100");
            SideBarMaxWidth = 100.0D;
        }

        Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Before Notify Side Bar Max Width");
        NotifyOfPropertyChange<double>(() => SideBarMaxWidth);
        Root.Logging.PublishInfo($"{GetType()}.window.SizeChanged Completed");
    }

    /// <summary>
    /// The method that's called when the window is initially displayed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void OnWindowLoaded(
        object? sender,
        RoutedEventArgs? e)
    {
        if (!IsLoaded)
        {
            Telemetry.MainWindowOpened();
        }

        IsLoaded = true;
        // Add the hook
        HwndSource
            .FromHwnd(new WindowInteropHelper(mainWindow).Handle)!.AddHook(MoveSizeHook);

        // Move the window to the location
        if (Root.DataManager.Settings.FormLocationX is not null && Root.DataManager.Settings.FormLocationY is not null)
        {
            mainWindow!.Left = (double) Root.DataManager.Settings.FormLocationX;
            mainWindow.Top = (double) Root.DataManager.Settings.FormLocationY;
        }
        else
        {
            mainWindow!.Left = System.Windows.Forms.Screen.PrimaryScreen!.Bounds.Left;
            mainWindow.Top = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top;
        }

        // Resize the window
        if (Root.DataManager.Settings.FormSizeX is not null && Root.DataManager.Settings.FormSizeY is not null)
        {
            int x = Root.DataManager.Settings.FormSizeX.Value;
            int y = Root.DataManager.Settings.FormSizeY.Value;
            if (x > 900 && y > 500)
            {
                mainWindow.Width = x;
                mainWindow.Height = y;
            }
            else
            {
                mainWindow.Width = 900;
                mainWindow.Height = 500;
            }
        }
        else
        {
            mainWindow.Width = System.Windows.Forms.Screen.PrimaryScreen!.WorkingArea.Width;
            mainWindow.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
        }

        mainWindow.WindowState = Root.DataManager.Settings.FormMaximized is true
            ? WindowState.Maximized
            : WindowState.Normal;
        NotifyOfPropertyChange<Visibility>(() => MaximizeVisibility);
        NotifyOfPropertyChange<Visibility>(() => RestoreVisibility);
        NotifyOfPropertyChange<Thickness>(() => WindowControlsMargin);

        WindowBorderVisibility = mainWindow.WindowState == WindowState.Maximized
            ? Visibility.Hidden
            : Visibility.Visible;
        NotifyOfPropertyChange<Visibility>(() => WindowBorderVisibility);

        ActivateWindowWhenShown();
        Threading.PriorityQueue(InvokeFinishLoading);
    }

    /// <summary>
    /// Tell main thread to sort out game details hookup.
    /// </summary>
    private void InvokeFinishLoading()
    {
        Threading.Invoke(FinishLoading);
    }

    /// <summary>
    /// Sort out game details hookup in main thread.
    /// </summary>
    private void FinishLoading()
    {
        if (Root.DataManager.Settings.DetailsMaximized != null)
        {
            PopOutGameDetails(
                Root.DataManager.Settings.DetailsLocationX!.Value,
                Root.DataManager.Settings.DetailsLocationY!.Value,
                Root.DataManager.Settings.DetailsWidth!.Value,
                Root.DataManager.Settings.DetailsHeight!.Value,
                Root.DataManager.Settings.DetailsMaximized.Value);
        }

        ShowWelcome();
    }

    /// <summary>
    /// The event that's fired when the window's state changes (e.g. minimized, moved, restored, closed).
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void OnWindowStateChanged(
        object? sender,
        EventArgs? e)
    {
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Start");
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Before Notify Maximize Visibility");
        NotifyOfPropertyChange<Visibility>(() => MaximizeVisibility);
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Before Notify Restore Visibility");
        NotifyOfPropertyChange<Visibility>(() => RestoreVisibility);
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Before Notify Window Controls Margin");
        NotifyOfPropertyChange<Thickness>(() => WindowControlsMargin);
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Before Set Window Border Visibility");
        WindowBorderVisibility = mainWindow!.WindowState == WindowState.Maximized
            ? Visibility.Hidden
            : Visibility.Visible;
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Before Notify Window Border Visibility");
        NotifyOfPropertyChange<Visibility>(() => WindowBorderVisibility);
        if (mainWindow.WindowState == WindowState.Minimized && Root.DataManager.Settings.MinimizeToSystemTray)
            SendToTray();
        Root.Logging.PublishInfo($"{GetType()}.window.StateChanged Completed");
    }

    /// <summary>
    /// The event that's fired when the window's hwnd source becomes available, which also happens really early.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void OnWindowSourceInitialized(
        object? sender,
        EventArgs? e)
    {
        Root.Logging.PublishInfo($"{GetType()}.window.SourceInitialized Start");

        nint handle = new WindowInteropHelper(mainWindow!).Handle;
        Root.Logging.PublishInfo($"{GetType()}.window.SourceInitialized Before Add Hook");
        if (HwndSource.FromHwnd(handle) is { } source)
        {
            source.AddHook(MinMaxInfoHook);
        }

        Root.Logging.PublishInfo($"{GetType()}.window.SourceInitialized Completed");
    }

    /// <summary>
    /// The event that is fired when the window is no longer active.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void OnWindowDeactivated(
        object? sender,
        EventArgs? e)
    {
        Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Start");
        State.MainWindowActive = false;
        Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Before Pause Video");
        GameDetailsViewModel?.PauseVideo();
        if (Music.IsAutoPlaying)
        {
            Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Before Pause Video/Music");
            Music.Pause();
            Threading.Queue(
                KeepPausingMedia);
        }

        Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Completed");
    }

    /// <summary>
    /// Pause music and video from another thread.
    /// </summary>
    private void KeepPausingMedia()
    {
        Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Before Pause Video/Music Thread");
        Thread.Sleep(200);
        Music.Pause();
        GameDetailsViewModel?.PauseVideo();
        Thread.Sleep(200);
        Music.Pause();
        GameDetailsViewModel?.PauseVideo();
        Thread.Sleep(200);
        Music.Pause();
        GameDetailsViewModel?.PauseVideo();
        Thread.Sleep(200);
        Music.Pause();
        GameDetailsViewModel?.PauseVideo();
        Thread.Sleep(200);
        Music.Pause();
        GameDetailsViewModel?.PauseVideo();
        Root.Logging.PublishInfo($"{GetType()}.window.Deactivated Pause Video/Music Thread Completed");
    }

    /// <summary>
    /// Updates the music controls when the list of songs changes.
    /// </summary>
    /// <param name="songs">The songs.</param>
    /// <param name="toolTip">The tool tip for the play button.</param>
    /// <param name="count">The number of songs.</param>
    private void OnMusicTrackListChanged(
        string[]? songs,
        string? toolTip,
        int count)
    {
        // See if we can enable the next/previous
        bool hasSongs = songs != null && songs.Length != 0;
        ControlsViewModel.NextEnabled = ControlsViewModel.PreviousEnabled = ControlsViewModel.PlayEnabled = hasSongs;
        if (songs != null && songs.Length == 0)
        {
            ControlsViewModel.PlayVisibility = Visibility.Visible;
            ControlsViewModel.PauseVisibility = Visibility.Collapsed;
        }

        if (songs == null || songs.Length != 0)
        {
            if (!Music.IsPlaying)
            {
                ControlsViewModel.PlayPauseToolTip = toolTip;
            }

            return;
        }

        ControlsViewModel.PlayPauseToolTip = null;
    }

    /// <summary>
    /// Shows the pause button instead of the play button.
    /// </summary>
    private void OnMusicResumed()
    {
        ControlsViewModel.PlayVisibility = Visibility.Collapsed;
        ControlsViewModel.PauseVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Shows the play button instead of the pause button.
    /// </summary>
    private void OnMusicStopped()
    {
        ControlsViewModel.PlayVisibility = Visibility.Visible;
        ControlsViewModel.PauseVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Shows the play button instead of the pause button.
    /// </summary>
    private void OnMusicPaused()
    {
        ControlsViewModel.PlayVisibility = Visibility.Visible;
        ControlsViewModel.PauseVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Event Handler for When music begins automatically.
    /// </summary>
    /// <param name="title">The title of the song that is playing.</param>
    /// <param name="detail">The first detail shown after the title.</param>
    /// <param name="extraDetail">The second detail shown after the title.</param>
    /// <param name="trackNumber">The number of the song that is playing.</param>
    /// <param name="trackCount">The total number of songs.</param>
    /// <param name="source">Not used.</param>
    private void ShowMusicNotification(
        string title,
        string detail,
        string? extraDetail,
        int trackNumber,
        int trackCount,
        string source)
    {
        ControlsViewModel.PlayEnabled = ControlsViewModel.PreviousEnabled = ControlsViewModel.NextEnabled = true;
        ControlsViewModel.PlayVisibility = Visibility.Collapsed;
        ControlsViewModel.PauseVisibility = Visibility.Visible;
        string playing = string.Empty + title;
        if (!string.IsNullOrEmpty(title) && trackCount > 1)
        {
            playing = trackNumber + ". " + playing;
        }

        if (!string.IsNullOrEmpty(detail))
        {
            if (!string.IsNullOrEmpty(playing))
            {
                playing += " / ";
            }

            playing += detail;
        }

        if (!string.IsNullOrEmpty(extraDetail))
        {
            if (!string.IsNullOrEmpty(playing))
            {
                playing += " / ";
            }

            playing += extraDetail;
        }

        ControlsViewModel.PlayPauseToolTip = playing;
    }

    /// <summary>
    /// Fires when the user might have completed an install.
    /// </summary>
    /// <param name="monitor">The install monitor.</param>
    private void OnMonitorFinished(InstallMonitor monitor)
    {
        if (monitor?.AffectedGame is not null)
        {
            foreach (ItemViewModelBase itemViewModelBase in ContentViewModel.Items.Where(o => o.Game == monitor.AffectedGame))
            {
                itemViewModelBase.Refresh();
            }

            if (GameDetailsViewModel?.Game == monitor.AffectedGame)
            {
                GameDetailsViewModel?.UpdateInstalled();
            }
        }
    }

    /// <summary>
    /// Fires when the user might have completed an uninstall.
    /// </summary>
    /// <param name="monitor">The uninstall monitor.</param>
    private void OnUninstallMonitorFinished(UninstallMonitor monitor)
    {
        if (monitor?.AffectedGame is not null)
        {
            foreach (ItemViewModelBase itemViewModelBase in ContentViewModel.Items.Where(o => o.Game == monitor.AffectedGame))
            {
                itemViewModelBase.Refresh();
            }

            if (GameDetailsViewModel?.Game == monitor.AffectedGame)
            {
                GameDetailsViewModel?.UpdateInstalled();
            }
        }
    }

    /// <summary>
    /// Window procedure hook that handles the window's minimum and maximum size request.
    /// </summary>
    /// <param name="hwnd">The window handle.</param>
    /// <param name="msg">The window message.</param>
    /// <param name="wParam">The message's first parameter.</param>
    /// <param name="lParam">The message's second parameter.</param>
    /// <param name="handled">Whether the message was handled.</param>
    /// <returns>IntPtr.Zero</returns>
    private static nint MinMaxInfoHook(
        nint hwnd,
        int msg,
        nint wParam,
        nint lParam,
        ref bool handled)
    {
        // WM_GETMINMAXINFO
        if (msg == 0x0024)
        {
            SetMaxSizeToWorkArea(hwnd, lParam);
            handled = true;
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// Restores ValtaLor when a game exits.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void RestoreAfterGameExit(
        object? sender,
        EventArgs? e)
    {
        if (Root.DataManager.Settings.UseStartupScreen && (EmulatorBeingRun?.UseStartupScreen ?? true) && !SteamBeingRun)
        {
            MainStartupView.Instance?.ShutDown();
        }

        if (Root.DataManager.Settings.UseStartupScreen && (EmulatorBeingRun?.UseStartupScreen ?? true))
        {
            return;
        }

        if (Root.DataManager.Settings.RestoreOnGameExit)
        {
            Threading.Invoke(Restore);
        }
    }

    /// <summary>
    /// Minimize ValtaLor when game is played.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void MinimizeForGameLaunch(
        object? sender,
        EventArgs? e)
    {
        if (Root.DataManager.Settings.UseStartupScreen && (EmulatorBeingRun?.UseStartupScreen ?? true))
        {
            return;
        }

        if (Root.DataManager.Settings.MinimizeOnGameLaunch)
        {
            Threading.Invoke(Minimize);
        }
    }

    /// <summary>
    /// Refreshes the game details of the current content.
    /// </summary>
    private void RefreshContentGameDetails()
    {
        if (ContentViewModel is not null)
        {
            ContentViewModel.RefreshGameDetails();
        }
    }

    /// <summary>
    /// Fires when new metadata has been found, bringing with it new badges.
    /// </summary>
    /// <param name="badge">The badge that changed.</param>
    /// <param name="changed">The changed flag.</param>
    private void OnGameBadgeToggled(
        IGameBadge badge,
        bool changed)
    {
        if (changed && badge.UniqueId == new AchievementsBadge().UniqueId)
        {
            // We got new achievements, and we need to actually scan them for any new badges
            if (Root.DataManager?.Settings?.DisableCheevoWarnings is not true)
            {
                Threading.PriorityQueue(OfferAchievementScan);
                return;
            }
        }

        SideBarViewModel?.Repopulate(true, true, null);
    }

    /// <summary>
    /// Offers the chance to scan for badges.
    /// </summary>
    private void OfferAchievementScan()
    {
        if (global::ValtaLor.Writers.AchievementScanner.NeedsScan(this.ContentViewModel?.Items?.Where(o => o is ListItemViewModel or BoxItemViewModel).Select(o => o.Game).ToList()!))
        {
            Threading.Invoke(ShowAchievementScanDialog);
        }
        else
        {
            SideBarViewModel?.Repopulate(true, true, null);
        }
    }

    /// <summary>
    /// Opens the dialog.
    /// </summary>
    private void ShowAchievementScanDialog()
    {
        bool scanNow = false;
        CheckboxDialogViewModel dialog = new(
            Strings.LabelAchievementsScanRequired,
            Strings.MessageAchievementsScanRequiredForBadge,
            Strings.LabelDisableAchievementWarnings,
            new KeyValuePair<string, System.Action>(Strings.LabelScanNow, () => scanNow = true),
            new KeyValuePair<string, System.Action>(Strings.LabelContinueAnyway, null!));
        new WindowManager().ShowDialog(dialog);
        Root.DataManager.Settings!.DisableCheevoWarnings = dialog.IsChecked;
        if (scanNow)
        {
            new global::ValtaLor.Writers.AchievementScanner().OnSelect();
        }
        else
        {
            SideBarViewModel?.Repopulate(true, true, null);
        }
    }

    #region GameDetailsPopout

    /// <summary>
    /// Pop the game details out into its own window.
    /// </summary>
    public void PopOutGameDetails(
        double locationX,
        double locationY,
        double width,
        double height,
        bool maximized)
    {
        // Avoid this if there is something wrong
        if (_GameDetailsWindowViewModel != null)
        {
            return;
        }

        // Minor adjustments
        _GameDetailsWindowViewModel = new GameDetailsWindowViewModel(
            locationX,
            locationY,
            width,
            height,
            maximized);
        new WindowManager().ShowWindow(_GameDetailsWindowViewModel);
        GameDetailsGridSplitterWidth = 0.0D;
        GameDetailsMinWidth = 0.0D;
        GameDetailsWidth = 0.0D;
        GameDetailsVisibility = Visibility.Collapsed;
        NotifyOfPropertyChange<double>(() => GameDetailsMinWidth);
        NotifyOfPropertyChange<double>(() => GameDetailsWidth);
        NotifyOfPropertyChange<double>(() => GameDetailsGridSplitterWidth);
        NotifyOfPropertyChange<Visibility>(() => GameDetailsVisibility);
        NotifyOfPropertyChange<object>(() => GameDetailsView);
    }

    /// <summary>
    /// Move the game details back into the main window in its normal place.
    /// </summary>
    public void PopInGameDetails()
    {
        PopInGameDetails(true);
    }

    /// <summary>
    /// Move the game details back into the main window in its normal place.
    /// </summary>
    public void PopInGameDetails(bool closeWindow)
    {
        // Okay we're done
        if (_GameDetailsWindowViewModel == null)
        {
            return;
        }

        // We're outta here
        if (closeWindow)
        {
            _GameDetailsWindowViewModel.Close();
            return;
        }

        _GameDetailsViewModel?.UnregisterWindow();

        // Adjustments
        GameDetailsVisibility = Visibility.Visible;
        _GameDetailsWindowViewModel = null;
        GameDetailsGridSplitterWidth = 5.0D;
        GameDetailsMinWidth = 200.0D;
        GameDetailsWidth = Root.DataManager.Settings.FiltersWidth ?? 460;
        Root.DataManager.Settings.DetailsMaximized = default;
        Root.DataManager.Settings.DetailsLocationX = default;
        Root.DataManager.Settings.DetailsLocationY = default;
        Root.DataManager.Settings.DetailsHeight = default;
        Root.DataManager.Settings.DetailsWidth = default;
        Threading.PriorityQueue(ShowPoppedInGameDetails);
    }

    #endregion GameDetailsPopout

    #endregion Event Handler Definitions
}
