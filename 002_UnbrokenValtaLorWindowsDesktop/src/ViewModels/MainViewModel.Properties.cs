/*
 * Builds the main window's view model at startup and then exposes its state as bindable
 * properties. The constructor applies the saved culture and colors and registers this instance
 * globally. It copies saved settings into fields and properties and creates the sidebar, controls,
 * content, working and details child view models. It then hooks static events and callbacks for
 * install monitors, music, game launch and exit, high scores and badges, registers every built-in
 * badge, and queues a backup and an update check. Most setters return early when the value is
 * unchanged and raise a change notification otherwise; the BoxSize, ListView and ArrangeBy setters
 * have extra side effects.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using Caliburn.Micro;
using global::ValtaLor;
using Unbroken;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.MAME;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

public sealed partial class MainViewModel : ViewModelBase, IValtaLorMainViewModel
{
    #region "Construction"
    public MainViewModel()
    {
        // Runs first, so any localized text built in the steps below follows the saved culture.
        Culture.ApplySavedCulture(null);
        App.UpdateDialogColorsFromSettings();

        // Published before any child view model or handler is created, so code reached from those
        // steps that reads App.MainViewModel finds this instance.
        App.MainViewModel = this;


        // These are static events, so the subscriptions keep this instance reachable for as long
        // as the monitors exist.
        InstallMonitor.MonitorFinished += this.OnMonitorFinished;
        UninstallMonitor.MonitorFinished += this.OnUninstallMonitorFinished;
        
        SideBarVisibility = Visibility.Collapsed;
        GameDetailsVisibility = Visibility.Collapsed;
        ControlsVisibility = Visibility.Collapsed;
        ProcessingVisibility = Visibility.Collapsed;

        // Nullable settings get defaults here: icons on hover on, versions off, music autoplay on,
        // sidebar icons on.
        ImageGroup = Root.DataManager.Settings.DefaultImageGroup;
        ShowGameIconsOnHover = Root.DataManager.Settings.ShowIconsOnHover ?? true;
        // The hidden and broken flags are written to backing fields, skipping their setters, so no
        // change notification or side effect runs during construction.
        m_ShowHiddenGames = Root.DataManager.Settings.ShowHiddenGames;
        showBrokenGames = Root.DataManager.Settings.ShowBrokenGames;
        ShowVersions = Root.DataManager.Settings.ShowVersions ?? false;
        AutoPlayMusic = Root.DataManager.Settings.AutoPlayMusic ?? true;
        ShuffleMusic = Root.DataManager.Settings.ShuffleMusic;
        // A null, empty or whitespace SortBy falls back to "Title"; for example "  " becomes
        // "Title". The field is set directly because the ArrangeBy setter would reset
        // arrangeByDesc and repopulate the sidebar, which does not exist yet.
        _ArrangeBy = !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SortBy) ? Root.DataManager.Settings.SortBy : "Title";
        arrangeByDesc = Root.DataManager.Settings.SortByDesc;
        AutoPlayVideos = Root.DataManager.Settings.AutoPlayDetailsVideo;
        // Goes through the setter, so a saved value of true differs from the default false field
        // and sends "List View" telemetry on every startup with list view on.
        ListView = Root.DataManager.Settings.ListView;
        ShowSidebarIcons = Root.DataManager.Settings.ShowSidebarIcons ?? true;
        HideGamesMissingBackgroundImage = Root.DataManager.Settings.HideGamesMissingBackgroundImage;
        HideGamesMissingBoxFrontImage = Root.DataManager.Settings.HideGamesMissingBoxFrontImage;
        HideGamesMissingClearLogoImage = Root.DataManager.Settings.HideGamesMissingClearLogoImage;
        HideGamesMissingScreenshotImage = Root.DataManager.Settings.HideGamesMissingScreenshotImage;
        HideGamesMissingVideos = Root.DataManager.Settings.HideGamesMissingVideos;
        
        _SideBarViewModel = new SideBarViewModel();

        // TextEnabled must be set before the content view model is chosen, because the grid view
        // reads it below.
        m_ControlsViewModel = new ControlsViewModel { TextEnabled = Root.DataManager.Settings.ShowTextOnAllGames };

        ContentViewModelBase contentVM;
        // The grid view gets the scroll bar setting (default true), the inverse of ShowSideBar and
        // a text visibility taken from TextEnabled. The list view gets only the first two.
        if (!ListView)
        {
            contentVM = new BoxesContentViewModel(Root.DataManager.Settings.ScrollBar ?? true, !Root.DataManager.Settings.ShowSideBar, !ControlsViewModel.TextEnabled ? Visibility.Collapsed : Visibility.Visible);
        }
        else
        {
            contentVM = new ListContentViewModel(Root.DataManager.Settings.ScrollBar ?? true, !Root.DataManager.Settings.ShowSideBar);
        }

        ContentViewModel = contentVM;

        SideBarViewModel.ShowMenu(null, PlacementMode.Absolute, Rect.Empty, true);

        m_WorkingViewModel = new WorkingViewModel();
        
        // ??= creates a details view model only if none was assigned by the steps above.
        GameDetailsViewModel ??= new GameDetailsViewModel(null, null, null);

        ShowControlsBar = Root.DataManager.Settings.ButtonBar ?? true;
        // Uses the same true default for ScrollBar as the content view model received above.
        ShowScrollBar = Root.DataManager.Settings.ScrollBar ?? true;
        ShowGameDetails = Root.DataManager.Settings.ShowFilters ?? true;
        ShowSideBar = Root.DataManager.Settings.ShowSideBar;

        // Runs after the controls and content view models exist. If NextBoxSize differs from the
        // current field, both of them are notified and the box image cache is trimmed.
        BoxSize = Root.DataManager.Settings.NextBoxSize;

        WorkingVisibility = Visibility.Collapsed;
        
        UpdateContentBackgroundImage(null);

        #region "Music"

        // These are plain assignments, so each one replaces any callback set before rather than
        // adding to it.
        Music.NotificationAction = this.ShowMusicNotification;
        Music.TrackListAction = this.OnMusicTrackListChanged;
        Music.ResumeAction = this.OnMusicResumed;
        Music.StopAction = this.OnMusicStopped;
        Music.PauseAction = this.OnMusicPaused;

        #endregion

        #region "Custom Media"

        // Both this instance and the Obs integration subscribe to the same launch and exit events,
        // so each launch notifies both.
        Game.GameLaunching += this.OnCurrentGameEmulatorLaunching;
        Game.GameExited += this.OnCurrentGameEmulatorStopped;
        Game.GameLaunching += Integrations.Obs.OnGameLaunching;
        Game.GameExited += Integrations.Obs.OnGameExited;

        #endregion

        // The random theme is written into the settings before InitializeColors, so the colors
        // built next reflect it.
        if (Root.DataManager.Settings.UseRandomColorThemeOnStartup)
            ColorTheme.ApplyRandomTheme(Root.DataManager.Settings);
        InitializeColors();

        NotifyColors();

        // The pause and screenshot keys come from settings, and GamePause and GamePauseValid are
        // passed in as callbacks.
        KeyboardAutomation.Initialize(false, 0, 0, 0, 0, 0, Root.DataManager.Settings.KeyboardGamePause, 0, this.GamePause, this.GamePauseValid, Root.DataManager.Settings.KeyboardScreenshot, 0);

        PluginHelper.ValtaLorMainViewModel = this;

        MameHighScores.AfterUpload = this.OnHighScoresUploaded;
        // Subscribed with +=, so the high score handler runs alongside the other GameExited
        // handlers added above.
        Game.GameExited += MameHighScores.OnGameExited;

        // Badges
        if (global::ValtaLor.Identifiers.FeatureFlags.GridViewBadges())
        {
            // EnabledBadges is a '|' separated list of badge ids matched by exact, case-sensitive
            // Contains. For example "a|b" enables only badges with id "a" or "b". A null setting
            // gives a null list, and every badge is then added disabled.
            var enabledBadges = Root.DataManager.Settings.EnabledBadges?.Split('|').ToList();
            var favoriteBadge = new FavoriteBadge();
            var unplayedBadge = new UnplayedBadge();
            var completedBadge = new CompletedBadge();
            var hiddenBadge = new HiddenBadge();
            var brokenBadge = new BrokenBadge();
            var portableBadge = new PortableBadge();
            var multipleDiscsBadge = new MultipleDiscsBadge();
            var multipleVersionsBadge = new MultipleVersionsBadge();
            var installedBadge = new InstalledBadge();
            var notInstalledBadge = new NotInstalledBadge();
            var gogBadge = new GogBadge();
            var steamBadge = new SteamBadge();
            var epicGamesBadge = new EpicGamesBadge();
            var uplayBadge = new UplayBadge();
            var mameHighScoresBadge = new MameHighScoresBadge();
            var eaBadge = new EaBadge();
            var amazonGamesBadge = new AmazonGamesBadge();
            var xboxBadge = new XboxBadge();
            var gamepadSupportBadge = new GamepadSupportBadge();
            var joystickSupportBadge = new JoystickSupportBadge();
            var keyboardSupportBadge = new KeyboardSupportBadge();
            var lightGunSupportBadge = new LightGunSupportBadge();
            var motionSupportBadge = new MotionSupportBadge();
            var mouseSupportBadge = new MouseSupportBadge();
            var paddleSupportBadge = new PaddleSupportBadge();
            var rhythmSupportBadge = new RhythmSupportBadge();
            var trackballSupportBadge = new TrackballSupportBadge();
            var vrSupportBadge = new VrSupportBadge();
            var wheelYokeSupportBadge = new WheelYokeSupportBadge();
            var documentsBadge = new DocumentsBadge();
            var achievementsBadge = new AchievementsBadge();
            var hasSavedGameBadge = new HasSavedGameBadge();
            var hasSaveStatesBadge = new HasSaveStatesBadge();
            // The two forms used below, ?.Contains ?? false and != null && Contains, give the same
            // result.
            BadgeManager.AddBadge(favoriteBadge, enabledBadges?.Contains(favoriteBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(unplayedBadge, enabledBadges != null && enabledBadges.Contains(unplayedBadge.UniqueId));
            BadgeManager.AddBadge(completedBadge, enabledBadges?.Contains(completedBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(hiddenBadge, enabledBadges?.Contains(hiddenBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(brokenBadge, enabledBadges?.Contains(brokenBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(portableBadge, enabledBadges != null && enabledBadges.Contains(portableBadge.UniqueId));
            BadgeManager.AddBadge(multipleDiscsBadge, enabledBadges != null && enabledBadges.Contains(multipleDiscsBadge.UniqueId));
            BadgeManager.AddBadge(multipleVersionsBadge, enabledBadges?.Contains(multipleVersionsBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(installedBadge, enabledBadges != null && enabledBadges.Contains(installedBadge.UniqueId));
            BadgeManager.AddBadge(notInstalledBadge, enabledBadges?.Contains(notInstalledBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(gogBadge, enabledBadges?.Contains(gogBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(steamBadge, enabledBadges?.Contains(steamBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(epicGamesBadge, enabledBadges?.Contains(epicGamesBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(uplayBadge, enabledBadges?.Contains(uplayBadge.UniqueId) ?? false);

            BadgeManager.AddBadge(mameHighScoresBadge, enabledBadges?.Contains(mameHighScoresBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(eaBadge, enabledBadges?.Contains(eaBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(amazonGamesBadge, enabledBadges?.Contains(amazonGamesBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(xboxBadge, enabledBadges != null && enabledBadges.Contains(xboxBadge.UniqueId));
            BadgeManager.AddBadge(gamepadSupportBadge, enabledBadges?.Contains(gamepadSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(joystickSupportBadge, enabledBadges?.Contains(joystickSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(keyboardSupportBadge, enabledBadges?.Contains(keyboardSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(lightGunSupportBadge, enabledBadges != null && enabledBadges.Contains(lightGunSupportBadge.UniqueId));
            BadgeManager.AddBadge(motionSupportBadge, enabledBadges != null && enabledBadges.Contains(motionSupportBadge.UniqueId));
            BadgeManager.AddBadge(mouseSupportBadge, enabledBadges != null && enabledBadges.Contains(mouseSupportBadge.UniqueId));
            BadgeManager.AddBadge(paddleSupportBadge, enabledBadges?.Contains(paddleSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(rhythmSupportBadge, enabledBadges?.Contains(rhythmSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(trackballSupportBadge, enabledBadges != null && enabledBadges.Contains(trackballSupportBadge.UniqueId));
            BadgeManager.AddBadge(vrSupportBadge, enabledBadges?.Contains(vrSupportBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(wheelYokeSupportBadge, enabledBadges != null && enabledBadges.Contains(wheelYokeSupportBadge.UniqueId));

            BadgeManager.AddBadge(documentsBadge, enabledBadges != null && enabledBadges.Contains(documentsBadge.UniqueId));
            BadgeManager.AddBadge(achievementsBadge, enabledBadges != null && enabledBadges.Contains(achievementsBadge.UniqueId));
            BadgeManager.AddBadge(hasSavedGameBadge, enabledBadges?.Contains(hasSavedGameBadge.UniqueId) ?? false);
            BadgeManager.AddBadge(hasSaveStatesBadge, enabledBadges != null && enabledBadges.Contains(hasSaveStatesBadge.UniqueId));

            // Plugin badges are registered after the built-in ones and follow the same enabled
            // rule.
            foreach (var badge in Root.GameBadgePlugins.Values)
            {
                BadgeManager.AddBadge(badge, enabledBadges != null && enabledBadges.Contains(badge.UniqueId));
            }

            // Only this branch listens for badge toggles.
            BadgeManager.OnBadgeToggled += this.OnGameBadgeToggled;
        }
        else
        {
            // With the flag off, the same built-in badges are registered but all disabled, no
            // plugin badges are added and no toggle handler is attached; here Steam is added
            // before GOG.
            BadgeManager.AddBadge(new FavoriteBadge(), false);
            BadgeManager.AddBadge(new UnplayedBadge(), false);
            BadgeManager.AddBadge(new CompletedBadge(), false);
            BadgeManager.AddBadge(new HiddenBadge(), false);
            BadgeManager.AddBadge(new BrokenBadge(), false);
            BadgeManager.AddBadge(new PortableBadge(), false);
            BadgeManager.AddBadge(new MultipleDiscsBadge(), false);
            BadgeManager.AddBadge(new MultipleVersionsBadge(), false);
            BadgeManager.AddBadge(new InstalledBadge(), false);
            BadgeManager.AddBadge(new NotInstalledBadge(), false);
            BadgeManager.AddBadge(new SteamBadge(), false);
            BadgeManager.AddBadge(new GogBadge(), false);
            BadgeManager.AddBadge(new EpicGamesBadge(), false);
            BadgeManager.AddBadge(new UplayBadge(), false);

            BadgeManager.AddBadge(new MameHighScoresBadge(), false);
            BadgeManager.AddBadge(new EaBadge(), false);
            BadgeManager.AddBadge(new AmazonGamesBadge(), false);
            BadgeManager.AddBadge(new XboxBadge(), false);
            BadgeManager.AddBadge(new GamepadSupportBadge(), false);
            BadgeManager.AddBadge(new JoystickSupportBadge(), false);
            BadgeManager.AddBadge(new KeyboardSupportBadge(), false);
            BadgeManager.AddBadge(new LightGunSupportBadge(), false);
            BadgeManager.AddBadge(new MotionSupportBadge(), false);
            BadgeManager.AddBadge(new MouseSupportBadge(), false);
            BadgeManager.AddBadge(new PaddleSupportBadge(), false);
            BadgeManager.AddBadge(new RhythmSupportBadge(), false);
            BadgeManager.AddBadge(new TrackballSupportBadge(), false);
            BadgeManager.AddBadge(new VrSupportBadge(), false);
            BadgeManager.AddBadge(new WheelYokeSupportBadge(), false);

            BadgeManager.AddBadge(new DocumentsBadge(), false);
            BadgeManager.AddBadge(new AchievementsBadge(), false);
            BadgeManager.AddBadge(new HasSavedGameBadge(), false);
            BadgeManager.AddBadge(new HasSaveStatesBadge(), false);
        }

        // Reading Instance forces each menu singleton to be created now, after the badges and
        // settings it may read are in place.
        _ = ToolsMenu.Instance;
        _ = ViewMenu.Instance;
        _ = BadgeMenu.Instance;
        _ = ArrangeByMenu.Instance;
        _ = ImageGroupMenu.Instance;

        AchievementScoreText = "";
        AchievementScoreVisibility = Visibility.Collapsed;
        // The backup runs on this thread, while the update check is queued to run later.
        this.BackUpDataOncePerDay();
        Threading.PriorityQueue(this.CheckForUpdatesIfEnabled);
    }
    #endregion
    
    #region Implementation of IValtaLorMainViewModel

    /// <summary>
    /// Gets or sets whether this instance is currently moving.
    /// </summary>
    /// <returns>
    /// True if this instance is moving; otherwise, false.
    /// </returns>
    public bool IsMoving
    {
        // Only this class can change the value, and the setter raises no change notification.
        get => _IsMoving;
        private set => _IsMoving = value;
    }

    /// <summary>
    /// Gets or sets the last time the ValtaLor main window was activated.
    /// </summary>
    /// <returns>
    /// A DateTime object representing the last time the main window was activated.
    /// </returns>
    public DateTime LastActivationTime
    {
        // Written only from inside this class and never announced to bindings.
        get => m_LastActivationTime;
        private set => m_LastActivationTime = value;
    }

    public bool BigBoxOnClose
    {
        // Unlike the two members above, this can be set from outside, and it also raises no
        // notification.
        get => _BigBoxOnClose;
        set => _BigBoxOnClose = value;
    }

    #endregion

    #region "Properties"

    public Visibility ProcessingVisibility
    {
        get => _ProcessingVisibility;
        set
        {
            // The early return keeps bindings from being refreshed when the value is set to what
            // it already holds.
            if (_ProcessingVisibility == value)
            {
                return;
            }

            _ProcessingVisibility = value;
            NotifyOfPropertyChange(() => ProcessingVisibility);
        }
    }

    public GridLength ProcessingWidth
    {
        get => _ProcessingWidth;
        set
        {
            // GridLength equality compares both the value and the unit type, so 1 Star and 1 Pixel
            // count as different.
            if (_ProcessingWidth == value)
            {
                return;
            }

            _ProcessingWidth = value;
            NotifyOfPropertyChange(() => ProcessingWidth);
        }
    }

    public GridLength ProcessingWidthLeft
    {
        get => m_ProcessingWidthLeft;
        set
        {
            if (m_ProcessingWidthLeft == value)
            {
                return;
            }

            m_ProcessingWidthLeft = value;
            NotifyOfPropertyChange(() => ProcessingWidthLeft);
        }
    }

    public bool ListView
    {
        get => m_ListView;
        set
        {
            if (m_ListView == value)
            {
                return;
            }

            // Telemetry fires only on an actual change and before the field is updated.
            Telemetry.ViewChanged(value ? "List View" : "Grid View");

            m_ListView = value;
            NotifyOfPropertyChange(() => ListView);
        }
    }

    public Guid PopulationInstance
    {
        get => _PopulationInstance;
        // Holds an identifier with no change notification; bindings are not told when it is
        // replaced.
        set => _PopulationInstance = value;
    }

    public Brush BackgroundFadeBrush
    {
        get
        {
            // A new brush is built on every read and nothing notifies when the settings change.
            // The alpha comes from BackgroundFade and the color is either the dark background
            // color or black, depending on ColorizeBackgroundFade.
            return Root.DataManager.Settings.ColorizeBackgroundFade ? new SolidColorBrush(Color.FromArgb((byte)Root.DataManager.Settings.BackgroundFade, Root.DataManager.Settings.DarkBackgroundColor.R, Root.DataManager.Settings.DarkBackgroundColor.G, Root.DataManager.Settings.DarkBackgroundColor.B)) : new SolidColorBrush(Color.FromArgb((byte)Root.DataManager.Settings.BackgroundFade, 0, 0, 0));
        }
    }

    public double BoxSize
    {
        get => boxSize;
        set
        {
            // double.Equals treats NaN as equal to NaN, so setting NaN twice is a no-op.
            if (value.Equals(boxSize))
            {
                return;
            }

            boxSize = value;
            // Instead of announcing BoxSize on itself, the setter tells the two child view models
            // that their size properties changed; ?. skips a child that is still null.
            ControlsViewModel?.NotifyOfPropertyChange(() => ControlsViewModel.BoxSize);
            ContentViewModel?.NotifyOfPropertyChange(() => ContentViewModel.BoxChildSize);
            // The cache is trimmed after the new size is stored, so images at the new size are the
            // ones kept.
            BoxImageCache.ClearCacheForOtherSizes();
        }
    }

    public bool LeaveTempFolder
    {
        get => m_LeaveTempFolder;
        set => m_LeaveTempFolder = value;
    }
    
    public string LicenseText
    {
        get
        {
            // Without Graphed, shows the free version label. Otherwise it formats LabelLicensedTo
            // with Description. Either text is upper-cased with the current culture.
            return !Root.Graphing.Graphed ? ValtaLor.Properties.Strings.LabelFreeVersion.ToUpper(CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, ValtaLor.Properties.Strings.LabelLicensedTo, Root.Graphing.Description).ToUpper(CultureInfo.CurrentCulture);
        }
    }
    
    public string ArrangeBy
    {
        get => _ArrangeBy;
        set
        {
            // String == is ordinal and case-sensitive, so "title" and "Title" count as a change.
            if (_ArrangeBy == value)
            {
                return;
            }

            _ArrangeBy = value;
            // Changing the sort key always resets to ascending order. For example, "Title"
            // descending set to "Platform" becomes "Platform" ascending, followed by one
            // repopulate. The field is written directly, so the ArrangeByDesc setter's repopulate
            // does not also run.
            arrangeByDesc = false;
            // No property change is raised here; the sidebar repopulation is the only visible
            // effect.
            SideBarViewModel.Repopulate();
        }
    }

    public bool ArrangeByDesc
    {
        get => arrangeByDesc;
        set
        {
            if (arrangeByDesc == value)
            {
                return;
            }

            arrangeByDesc = value;
            // Repopulates on each real change of direction, keeping the current sort key.
            SideBarViewModel.Repopulate();
        }
    }
    #endregion
}
