/*
 * Handles the main window's input, its toolbar drop-down menus, badge actions and update checks,
 * and saves the window layout back to settings. AttachView does the wiring for the first Window it
 * receives: it finds the named drop-down buttons, binds the taskbar item to this view model,
 * registers keyboard shortcuts, starts controller polling and hooks window events. Keyboard
 * shortcuts and ProcessJoystickInput both call the same static MenuAction entry points, so a key
 * and a controller button can trigger the same action. CheckForUpdates starts an asynchronous
 * request that completes in OnUpdateCheckCompleted. OnUpdateFound then picks a renewal prompt, a
 * background download or a notification. SaveLayoutAndSettings copies the current view state into
 * Root.DataManager.Settings and saves it.
 */
using ValtaLor.Identifiers;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using Un = Unbroken.ValtaLor.NamingHelper;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
    using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
    using Unbroken.ValtaLor.Windows.Desktop.Notifications;
    using Unbroken.ValtaLor.Windows.GameControllers;
    using Unbroken.ValtaLor.Windows.Processes;

public sealed partial class MainViewModel : ViewModelBase, Plugins.Data.IValtaLorMainViewModel
{
    /// <summary>
    /// When BroadcasterObserverID.AssetTransformerProxy() returns true, the badge is toggled in
    /// BadgeManager and the method ends. Otherwise nothing is toggled. The user sees the
    /// MessageBadgesPremium prompt, with Yes as the default, and a web page opens only if they
    /// answer Yes.
    /// </summary>
    public static void ToggleBadge(Plugins.Data.IGameBadge badge)
    {
        if (BroadcasterObserverID.AssetTransformerProxy())
        {
            BadgeManager.ToggleBadge(badge);
            return;
        }

        if (MessageBoxManager.PromptYesNo(Strings.MessageBadgesPremium, MessageBoxResult.Yes) ==
            MessageBoxResult.Yes)
        {
            Root.OpenWebLink("https://www.arcade-shelf.example/premium");
        }
    }

    /// <summary>
    /// Uses the same gate as ToggleBadge with the branches swapped. When the gate is false it shows
    /// the premium prompt. When it is true it confirms with MessageChangeBadgeImages and then opens
    /// the badge image folder in the shell.
    /// </summary>
    public static void ChangeBadgeImages()
    {
        if (!BroadcasterObserverID.AssetTransformerProxy())
        {
            if (MessageBoxManager.PromptYesNo(Strings.MessageBadgesPremium, MessageBoxResult.Yes) ==
                MessageBoxResult.Yes)
            {
                Root.OpenWebLink("https://www.arcade-shelf.example/premium");
            }
        }
        else
        {
            // Any answer other than Yes, including closing the box, leaves without opening
            // anything.
            if (MessageBoxManager.PromptYesNo(Strings.MessageChangeBadgeImages, MessageBoxResult.Yes) !=
                MessageBoxResult.Yes)
            {
                return;
            }

            // Builds the folder path with a trailing separator. For example, a root folder of
            // C:\App gives C:\App\Images\Badges\.
            var folder = Path.Combine(Un.RootFolder, "Images", "Badges") + Path.DirectorySeparatorChar;

            // UseShellExecute must be true for a folder path to be handed to the shell's "open"
            // verb. Without it, Process.Start would try to run the path as an executable.
            Process.Start(new ProcessStartInfo
            {
                FileName = folder,
                UseShellExecute = true,
                Verb = "open"
            });
        }
    }

    /// <summary>
    /// Opens the shared BadgeMenu instance directly below the badges button that AttachView found.
    /// The wait cursor lasts only while the menu is positioned and opened, and it is disposed when
    /// the using block ends.
    /// </summary>
    public void BadgesDropDown()
    {
        using (var waitCursor = new WaitCursor())
        {
            var contextMenu = BadgeMenu.Instance;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.PlacementTarget = badgesDropDownButton;
            // IsOpen is set last so that the placement and target above are already in place when
            // the menu opens.
            contextMenu.IsOpen = true;
        }
    }

    /// <summary>
    /// Follows the same pattern as BadgesDropDown, using the image group menu and its button.
    /// </summary>
    public void ImageGroupDropDown()
    {
        using (var waitCursor = new WaitCursor())
        {
            var contextMenu = ImageGroupMenu.Instance;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.PlacementTarget = _ImageGroupDropDownButton;
            contextMenu.IsOpen = true;
        }
    }

    /// <summary>
    /// Follows the same pattern as BadgesDropDown, using the arrange-by menu and its button.
    /// </summary>
    public void ArrangeByDropDown()
    {
        using (var waitCursor = new WaitCursor())
        {
            var contextMenu = ArrangeByMenu.Instance;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.PlacementTarget = _ArrangeByDropDownButton;
            contextMenu.IsOpen = true;
        }
    }

    public void OpenAchievementProfile()
    {
        AchievementProfileMenuAction.Go();
    }

    /// <summary>
    /// Wraps the action in an InlineCommand and adds it to the main window's InputBindings, so each
    /// shortcut works only while that window has input. mainWindow must already be set, which is
    /// why AttachView assigns it before calling RegisterKeyBindings.
    /// </summary>
    private void AddKeyBinding(ModifierKeys modifiers, Key key, Action action)
    {
        mainWindow.InputBindings.Add(new KeyBinding(new InlineCommand(action), key, modifiers));
    }

    /// <summary>
    /// Called once from AttachView. Each call adds another full set of bindings to the window. A
    /// binding matches only its exact modifier set, so Ctrl+B, Ctrl+Alt+B and Ctrl+Shift+B map to
    /// three different actions.
    /// </summary>
    private void RegisterKeyBindings()
    {
        // F5 is the only shortcut here with no modifier.
        AddKeyBinding(ModifierKeys.None, Key.F5, RefreshSelectedImagesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.B, BigBoxModeMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.D, ShowDetailsMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.E, EditMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.F, FocusSearchMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.G, ConfigureMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.I, ViewImagesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.L, OpenImagesFolderMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.M, ViewManualMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.N, AddMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.O, OpenGameFolderMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.P, PlayGameMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.R, ShowVersionsMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.S, ToggleSideBarMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.T, ToggleGameDetailsMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.U, AutoPlayMusicMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.X, ExitMenuAction.Go);
        // Both the numeric keypad plus and the main-keyboard plus zoom in, so either key works
        // with Ctrl. The two minus keys at 136 and 137 likewise zoom out.
        AddKeyBinding(ModifierKeys.Control, Key.Add, ZoomInMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.OemPlus, ZoomInMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.Subtract, ZoomOutMenuAction.Go);
        AddKeyBinding(ModifierKeys.Control, Key.OemMinus, ZoomOutMenuAction.Go);
        // This begins the Ctrl+Alt group of shortcuts.
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.A, ImagesViewMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.B, FlipBoxMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.H, ShowHiddenGamesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.I, SaveImageAsMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.M,
            ViewBoxModelFullScreenMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.P, PlayMusicMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.Q, SelectRandomGameMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.R, ShowBrokenGamesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.S, ToggleScrollBarMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.T, ListViewMenuAction.Go);
        AddKeyBinding(ModifierKeys.Alt | ModifierKeys.Control, Key.V, AutoPlayVideosMenuAction.Go);
        // This begins the Ctrl+Shift group. Ctrl+Shift+A reaches the same action as
        // OpenAchievementProfile.
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.A, AchievementProfileMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.B, ToggleButtonBarMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.C, CombineGamesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.E, ExpandGamesMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.F,
            ToggleHideGamesMissingBoxFrontImageMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.G,
            ToggleHideGamesMissingBackgroundImageMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.I, ShowGameIconsOnHoverMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.L,
            ToggleHideGamesMissingClearLogoImageMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.M, RefreshAllMissingMediaMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.R,
            ToggleHideGamesMissingScreenshotImageMenuAction.Go);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.S, ShuffleMusicMenuAction.Go);
        // This binding calls ShowTextOnAllGamesMenuAction.Select, whereas the others call Go.
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.T, ShowTextOnAllGamesMenuAction.Select);
        AddKeyBinding(ModifierKeys.Shift | ModifierKeys.Control, Key.V, ToggleHideGamesMissingVideosMenuAction.Go);
    }

    /// <summary>
    /// Each check is independent, so a single controller status can fire several actions in one
    /// pass. Most actions fire only on the press edge ("just pressed"), so holding a button
    /// triggers them once. PlayGame is the only action dispatched through Threading.Invoke at Input
    /// priority; the rest run directly on the calling thread.
    /// </summary>
    public void ProcessJoystickInput(GameControllerStatus status)
    {
        if (status.GetWasBindingJustPressedForAction(InputAction.PlayGame))
        {
            Threading.Invoke(PlayGameMenuAction.Go, DispatcherPriority.Input);
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.ViewImages))
        {
            ViewImagesMenuAction.Go();
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.ToggleSidebar))
        {
            ToggleSideBarMenuAction.Go();
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.ToggleDetails))
        {
            ToggleGameDetailsMenuAction.Go();
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.ZoomIn))
        {
            ZoomInMenuAction.Go();
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.ZoomOut))
        {
            ZoomOutMenuAction.Go();
        }

        // Page up also fires while the binding is held, so holding the button sends a key on every
        // poll that reports it as held. SendWait synthesizes the key to the focused control and
        // waits until it has been processed.
        if (status.GetWasBindingJustPressedForAction(InputAction.PageUp) ||
            status.GetIsBindingHeldForAction(InputAction.PageUp))
        {
            System.Windows.Forms.SendKeys.SendWait("{PGUP}");
        }

        // Page down repeats while held in the same way as page up.
        if (status.GetWasBindingJustPressedForAction(InputAction.PageDown) ||
            status.GetIsBindingHeldForAction(InputAction.PageDown))
        {
            System.Windows.Forms.SendKeys.SendWait("{PGDN}");
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.FlipBox))
        {
            FlipBoxMenuAction.Go();
        }

        if (status.GetWasBindingJustPressedForAction(InputAction.PlayMusic))
        {
            PlayMusicMenuAction.Go();
        }
    }

    /// <summary>
    /// The base class receives every view. The wiring below runs only for the first Window, because
    /// mainWindow stays set after that.
    /// </summary>
    public override void AttachView(object view, object context = null)
    {
        base.AttachView(view, context);

        // This guard stops a second attach from adding key bindings and event handlers again.
        if (mainWindow != null)
        {
            return;
        }

        // Views that are not a Window are passed to the base class but get no window wiring.
        if (!(view is Window window))
        {
            return;
        }

        // FindName returns null for a name that is not present, and "as" gives null for an element
        // that is not a Button. Any of these button fields can therefore be null.
        toolsDropDownButton = ((FrameworkElement) View).FindName("ToolsDropDown") as System.Windows.Controls.Button;
        viewDropDownButton = ((FrameworkElement) View).FindName("ViewDropDown") as System.Windows.Controls.Button;
        _ArrangeByDropDownButton = ((FrameworkElement) View).FindName("ArrangeByDropDown") as System.Windows.Controls.Button;
        _ImageGroupDropDownButton = ((FrameworkElement) View).FindName("ImageGroupDropDown") as System.Windows.Controls.Button;
        badgesDropDownButton = ((FrameworkElement) View).FindName("BadgesDropDown") as System.Windows.Controls.Button;
        _MenuDropDownButton = ((FrameworkElement) View).FindName("MenuDropDown") as System.Windows.Controls.Button;

        mainWindow = window;

        // If the window has no TaskbarItemInfo yet, one is created with no progress shown, so the
        // bindings below always have a target.
        if (mainWindow.TaskbarItemInfo == null)
        {
            mainWindow.TaskbarItemInfo = new TaskbarItemInfo();
            mainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
        }

        // The backing fields are seeded from the taskbar item's current values before the bindings
        // make this view model their source. As a result the taskbar starts out showing what it
        // already had.
        m_TaskbarDescription = mainWindow.TaskbarItemInfo.Description;
        m_TaskbarState = mainWindow.TaskbarItemInfo.ProgressState;
        _TaskbarProgress = mainWindow.TaskbarItemInfo.ProgressValue;

        // The taskbar's progress state, value and description are bound to the TaskbarState,
        // TaskbarProgress and TaskbarDescription properties of this view model.
        System.Windows.Data.BindingOperations.SetBinding(mainWindow.TaskbarItemInfo, TaskbarItemInfo.ProgressStateProperty,
            new System.Windows.Data.Binding {Source = this, Path = new PropertyPath("TaskbarState")});
        System.Windows.Data.BindingOperations.SetBinding(mainWindow.TaskbarItemInfo, TaskbarItemInfo.ProgressValueProperty,
            new System.Windows.Data.Binding {Source = this, Path = new PropertyPath("TaskbarProgress")});
        System.Windows.Data.BindingOperations.SetBinding(mainWindow.TaskbarItemInfo, TaskbarItemInfo.DescriptionProperty,
            new System.Windows.Data.Binding {Source = this, Path = new PropertyPath("TaskbarDescription")});

        App.MainView = mainWindow;
        Root.MainWindowHandle = new WindowInteropHelper(mainWindow).Handle;

        // These notifications are raised after mainWindow is set, so that views bound to these
        // properties read them again.
        NotifyOfPropertyChange(() => MaximizeVisibility);

        NotifyOfPropertyChange(() => RestoreVisibility);

        NotifyOfPropertyChange(() => WindowControlsMargin);

        // Key bindings are registered here, after mainWindow has been assigned, because
        // AddKeyBinding adds them to that window.
        RegisterKeyBindings();
        StartGameControllerPolling();

        ((FrameworkElement) mainWindow).SizeChanged +=
            OnWindowSizeChanged;
        ((FrameworkElement) mainWindow).Loaded +=
            OnWindowLoaded;
        // These window event handlers are attached exactly once, because of the mainWindow guard
        // at the top of the method.
        mainWindow.StateChanged +=
            OnWindowStateChanged;
        mainWindow.SourceInitialized +=
            OnWindowSourceInitialized;
        mainWindow.Deactivated +=
            OnWindowDeactivated;
        mainWindow.Activated +=
            OnWindowActivated;
        mainWindow.Closing +=
            OnWindowClosing;
        mainWindow.Closed +=
            OnWindowClosed;

        ((UIElement) mainWindow).AllowDrop = true;
        ((UIElement) mainWindow).DragOver += OnWindowDragOver;
        ((UIElement) mainWindow).Drop += OnWindowDrop;

        LocalDb.GetPlatforms();

        Threading.Queue(ShowContentBackground);
    }

    /// <summary>
    /// Removes itself as a handler first, so it acts at most once per subscription. It reacts only
    /// when the old value is not true, meaning the window is becoming visible. If the main window
    /// lacks focus at that point, ActivateWindow is queued at priority.
    /// </summary>
    private void OnWindowIsVisibleChanged(object item, DependencyPropertyChangedEventArgs e)
    {
        if (!(item is Window { } window))
        {
            return;
        }

        window.IsVisibleChanged -= OnWindowIsVisibleChanged;

        if (e.OldValue is bool wasVisible && wasVisible)
        {
            return;
        }

        if (!((UIElement) mainWindow).IsFocused)
        {
            Threading.PriorityQueue(ActivateWindow);
        }
    }

    /// <summary>
    /// Builds the version-check URL and starts an asynchronous download whose result goes to
    /// OnUpdateCheckCompleted. showProgress controls whether the user sees a working indicator and
    /// any error raised while the request is being started.
    /// </summary>
    internal void CheckForUpdates(bool showProgress = false, bool secondaryOption = false, bool tertiaryOption = false)
    {
        try
        {
            // The query carries the version, a fresh GUID, and the settings Id. For example,
            // version 5.0 gives "...?v=5.0&r=<new guid>&i=<id>". The GUID makes every request URL
            // different.
            var url = "https://www.arcade-shelf.example/Handlers/UpdateCheckVersion.ashx?v=" + Root.Version;
            url += "&r=" + Guid.NewGuid().ToString();
            url += "&i=" + Root.DataManager.Settings.Id.ToString();

            // The m parameter is added only when MachineId is not null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(State.MachineId))
            {
                url += "&m=" + State.MachineId;
            }

            if (Root.DataManager.Settings.BetaUpgrades)
            {
                url += "&b=1";
            }

            if (Root.StateManager.IsNewInstall)
            {
                url += "&n=1";
            }

            // The l parameter is added only when the same gate used for badges returns true.
            if (BroadcasterObserverID.AssetTransformerProxy())
            {
                url += "&l=" + Root.Graphing.Id.ToString();
            }

            using (var client = new WebClient())
            {
                // Bypassing the cache, together with the random r value, keeps a stored response
                // from being reused.
                client.CachePolicy =
                    new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
                client.Headers.Add("Referer", "Auto-Updates");
                // The handler is attached before the request starts, so the completion cannot be
                // missed.
                client.DownloadStringCompleted += OnUpdateCheckCompleted;

                // The caller's choice is stored before the request starts, so it is already set
                // when the download can complete.
                m_ShowUpdateProgress = showProgress;
                if (showProgress)
                {
                    WorkingViewModel.ShowIndeterminate(Strings.MessageCheckingForUpdates, string.Empty);
                }

                // This call returns at once. The result, or any failure, arrives later through the
                // DownloadStringCompleted event.
                client.DownloadStringAsync(new Uri(url));
            }
        }
        catch (Exception e)
        {
            // This catch handles exceptions thrown while building the URL or starting the request.
            // The exception is always logged. The user sees an error only when showProgress is
            // true; otherwise the failure is silent.
            Root.Logging.PublishIgnoredException(e);
            if (showProgress)
            {
                m_ShowUpdateProgress = false;
                WorkingViewModel.Hide();
                MessageBoxManager.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorUpdateCheckFailed, e.Message));
            }
        }
    }

    /// <summary>
    /// Runs the download and install through Threading.Invoke at Input priority.
    /// </summary>
    internal void DownloadUpdate(string version, string downloadUrl)
    {
        Threading.Invoke(() => DownloadAndInstallUpdate(version, downloadUrl), DispatcherPriority.Input);
    }

    /// <summary>
    /// Runs any callback through InvokeCallback, using Threading.Invoke at Input priority.
    /// </summary>
    internal void InvokeOnUiThread(Action callback)
    {
        Threading.Invoke(() => InvokeCallback(callback), DispatcherPriority.Input);
    }

    /// <summary>
    /// Checks three cases in order, and the first that applies ends the method: a renewal prompt
    /// when the gate is true and Root.Graphing.EDate has passed; a background download when that
    /// setting is on and not skipped; and otherwise an update-found notification.
    /// </summary>
    private void OnUpdateFound(string version, string downloadUrl, bool skipBackgroundDownload = false)
    {
        // In this branch the update is never downloaded or announced, whatever the user answers.
        if (BroadcasterObserverID.AssetTransformerProxy() && Root.Graphing.EDate < DateTime.Now)
        {
            // The message is chosen by a case-sensitive substring check. "3.2 Beta" gets the beta
            // message, while "3.2 beta" gets the official one.
            if (!version.Contains("Beta"))
            {
                if (MessageBoxManager.PromptYesNo(Strings.MessageNewOfficialUpdateExpired, MessageBoxResult.Yes) ==
                    MessageBoxResult.Yes)
                {
                    Root.OpenWebLink("https://www.arcade-shelf.example/renew");
                }
            }
            else
            {
                if (MessageBoxManager.PromptYesNo(Strings.MessageNewBetaUpdateExpired, MessageBoxResult.Yes) ==
                    MessageBoxResult.Yes)
                {
                    Root.OpenWebLink("https://www.arcade-shelf.example/renew");
                }
            }

            return;
        }

        if (Root.DataManager.Settings.BackgroundUpdateDownloads && !skipBackgroundDownload)
        {
            // OnUpdateDownloaded is passed as the callback for when the background download
            // finishes.
            BackgroundUpdater.Download(version, downloadUrl, OnUpdateDownloaded);
            return;
        }

        NotificationCenter.SendUpdateFoundNotification(version, downloadUrl);
    }

    /// <summary>
    /// Copies the current layout and view options into Root.DataManager.Settings and then saves
    /// them. mainWindow must already be set.
    /// </summary>
    private void SaveLayoutAndSettings()
    {
        // Panel sizes are stored only while their panel is shown, so a hidden panel leaves its
        // stored size unchanged. The int casts truncate: a width of 250.7 is saved as 250.
        if (ShowControlsBar)
        {
            Root.DataManager.Settings.ControlsBarHeight = (int) ControlsBarHeight;
        }

        if (ShowGameDetails)
        {
            Root.DataManager.Settings.FiltersWidth = (int) GameDetailsWidth;
        }

        if (ShowSideBar)
        {
            Root.DataManager.Settings.SideBarSize = (int) SideBarWidth;
        }

        Root.DataManager.Settings.HideGamesMissingBackgroundImage = HideGamesMissingBackgroundImage;
        Root.DataManager.Settings.HideGamesMissingBoxFrontImage = HideGamesMissingBoxFrontImage;
        Root.DataManager.Settings.HideGamesMissingClearLogoImage = HideGamesMissingClearLogoImage;
        Root.DataManager.Settings.HideGamesMissingScreenshotImage = HideGamesMissingScreenshotImage;
        Root.DataManager.Settings.HideGamesMissingVideos = HideGamesMissingVideos;
        Root.DataManager.Settings.ScrollBar = ShowScrollBar;
        Root.DataManager.Settings.ButtonBar = ShowControlsBar;
        Root.DataManager.Settings.ShowSideBar = ShowSideBar;
        Root.DataManager.Settings.ShowFilters = ShowGameDetails;
        Root.DataManager.Settings.ShowIconsOnHover = ShowGameIconsOnHover;
        Root.DataManager.Settings.ShowHiddenGames = ShowHiddenGames;
        Root.DataManager.Settings.ShowBrokenGames = ShowBrokenGames;
        Root.DataManager.Settings.ShowVersions = ShowVersions;
        Root.DataManager.Settings.ShowSidebarIcons = ShowSidebarIcons;
        Root.DataManager.Settings.AutoPlayMusic = AutoPlayMusic;
        Root.DataManager.Settings.ShuffleMusic = ShuffleMusic;
        Root.DataManager.Settings.AutoPlayDetailsVideo = AutoPlayVideos;
        Root.DataManager.Settings.SideBarField = this.SideBarViewModel.SelectedListTypeItem;
        Root.DataManager.Settings.SideBarValueId = this.SideBarViewModel.SelectedFilterValueId;
        Root.DataManager.Settings.ShowTextOnAllGames = this.ControlsViewModel.TextEnabled;

        // Position and size are skipped while the window is minimized, so the last stored bounds
        // are kept. Maximized state is recorded separately just below.
        if (mainWindow.WindowState != WindowState.Minimized)
        {
            Root.DataManager.Settings.FormLocationX = (int) mainWindow.Left;
            Root.DataManager.Settings.FormLocationY = (int) mainWindow.Top;
            Root.DataManager.Settings.FormSizeX = (int) ((FrameworkElement) mainWindow).Width;
            Root.DataManager.Settings.FormSizeY = (int) ((FrameworkElement) mainWindow).Height;
        }

        Root.DataManager.Settings.FormMaximized = mainWindow.WindowState ==
                                                  WindowState.Maximized;

        // When the details window exists, its bounds are stored as doubles without rounding.
        if (_GameDetailsWindowViewModel?.Window is { } detailsWindow)
        {
            Root.DataManager.Settings.DetailsLocationX = detailsWindow.Left;
            Root.DataManager.Settings.DetailsLocationY = detailsWindow.Top;
            Root.DataManager.Settings.DetailsWidth = detailsWindow.Width;
            Root.DataManager.Settings.DetailsHeight = detailsWindow.Height;
            Root.DataManager.Settings.DetailsMaximized = detailsWindow.WindowState == WindowState.Maximized;
        }
        else
        {
            // the details are in the main window: the next start leaves them there
            Root.DataManager.Settings.DetailsMaximized = null;
        }

        Root.DataManager.Settings.DefaultImageGroup = ImageGroup;
        Root.DataManager.Settings.NextBoxSize = (float) BoxSize;
        Root.DataManager.Settings.ListView = ListView;
        Root.DataManager.Settings.SortBy = ArrangeBy;
        Root.DataManager.Settings.SortByDesc = ArrangeByDesc;
        Root.DataManager.Settings.VolumeNext = this.ControlsViewModel.VolumeValue;
        // The active badge IDs are joined with "|". IDs 3 and 7 give "3|7", and no active badges
        // give an empty string.
        Root.DataManager.Settings.EnabledBadges = string.Join("|", BadgeManager.ActiveIds);

        Root.DataManager.Save(false);

        // The bulk image download queue is stopped only after the settings have been saved.
        if (BulkImageDownloader.ProcessingQueue)
        {
            BulkImageDownloader.StopProcessingQueue();
        }
    }
}
}
