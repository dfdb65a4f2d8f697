/*
 * Builds the last page of the EA import wizard, where the user picks which parsed EA games to
 * import and then finishes. On activation it turns the games found by the account parse page into
 * GameRecord rows, pre-checking the installed ones. Each row reports checkbox changes back to the
 * page so the "X of Y selected" label stays current. The bulk check methods raise the m_Updating
 * flag so that only one count notification is sent per bulk change. GetTask gathers options from
 * the other wizard pages into an EaImportTask and always queues a background save of those choices
 * as the new import defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class EaImportGameSelectViewModel : WizardPageViewModelBase {
        /// <summary>
        /// Backs Games; it is created once and then cleared and refilled on every activation, so
        /// the binding target never changes.
        /// </summary>
        private readonly BindableCollection<GameRecord> m_Collection;
        /// <summary>
        /// True only while a bulk check or uncheck loop runs; UpdateGameCount ignores calls during
        /// that time.
        /// </summary>
        private bool m_Updating;

        public string CheckAllLabel => Properties.Strings.LabelCheckAll;
        public string CheckInstalledLabel => Properties.Strings.LabelCheckInstalled;
        public string CheckNoneLabel => Properties.Strings.LabelCheckNone;
        public string CheckNotInstalledLabel => Properties.Strings.LabelCheckNotInstalled;

        /// <summary>
        /// Each read returns a new command; these act on the rows highlighted in the grid, not on
        /// every row.
        /// </summary>
        public ICommand ContextDeselect => new InlineCommand(() => ManageSelection(false));

        public ICommand ContextSelect => new InlineCommand(() => ManageSelection(true));

        public string DeselectContextLabel => Properties.Strings.LabelUncheckHighlighted;

        public string GameLabel => Properties.Strings.LabelGame;
        public BindableCollection<GameRecord> Games => m_Collection;

        public string GameCount
        {
            get
            {
                // Example: 3 of 5 rows checked formats the label with Selected = 3 and Total = 5.
                var Selected = Games?.Count(g => g.IsSelected);
                var Total = Games?.Count ?? 0;
                return String.Format(Properties.Strings.LabelXOfYGamesSelected, Selected, Total);
            }
        }

        public string PageContent => Properties.Strings.MessageEaImportReady;

        public string SelectContextLabel => Properties.Strings.LabelCheckHighlighted;

        public string SelectLabel => Properties.Strings.LabelSelect;

        // ===================================== Constructor ======================================

        public EaImportGameSelectViewModel()
        {
            Title = Properties.Strings.LabelReadyToImport;

            m_Collection = new BindableCollection<GameRecord>();
            // Back returns to the custom options page, and Next becomes Finish because this is the
            // final page.
            BackType = typeof(EaImportCustomOptionsViewModel);
            IsFinish = true;
            NextButtonLabel = Properties.Strings.LabelFinish;
        }


        // ===================================== Methods ======================================

        public void CheckAll()
        {
            // Without the flag, each row's IsSelected setter would raise a GameCount change, so
            // 200 rows would mean 200 notifications instead of one.
            m_Updating = true;
            foreach (var Game in Games)
                Game.IsSelected = true;
            m_Updating = false;
            UpdateGameCount();
        }

        public void CheckInstalled()
        {
            m_Updating = true;
            // Not-installed rows are actively unchecked here, not just left as they were.
            foreach (var Game in Games)
                Game.IsSelected = Game.IsInstalled;
            m_Updating = false;
            UpdateGameCount();
        }

        public void CheckNotInstalled()
        {
            m_Updating = true;
            foreach (var Game in Games)
                Game.IsSelected = !Game.IsInstalled;
            m_Updating = false;
            UpdateGameCount();
        }

        private void ManageSelection(bool state)
        {
            // Returns silently if the view holds no DataGrid; several highlighted cells on one row
            // just set the same value again.
            var DataGrid = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
            if (DataGrid == null)
                return;
            foreach (var Record in DataGrid.SelectedCells.Select(c => c.Item as GameRecord))
                if (Record != null)
                    Record.IsSelected = state;
        }

        /// <summary>
        /// Returns null when the platform page is missing or building fails, so callers must handle
        /// null.
        /// </summary>
        public EaImportTask GetTask()
        {
            try
            {
                var PlatformPage = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                if (PlatformPage != null)
                {
                    // The scrape-as value is stored on the platform entry named by the trimmed
                    // platform, and that entry is created if it does not exist.
                    if (!String.IsNullOrWhiteSpace(PlatformPage.ScrapeAs))
                        // This needs to happen in the background so we don't have freeze issues
                        Root.DataManager.BackgroundReloadSave(() => { Root.DataManager.Platforms.GetOrAdd(PlatformPage.Platform.Trim(), (s) => new Data.Platform(s)).ScrapeAs = PlatformPage.ScrapeAs.Trim(); });
                    var ImageTypesPage = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                    var CustomOptionsPage = WizardViewModel?.GetPage<EaImportCustomOptionsViewModel>();
                    var OptionsPage = WizardViewModel?.GetPage<EaImportMetadataOptionsViewModel>();
                    var EmumoviesPage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();

                    bool duplicates = CustomOptionsPage?.ImportDuplicates ?? false;
                    // With "!= false", a missing options page counts as true, while duplicates and
                    // manuals default to false.
                    bool localDatabase = OptionsPage?.SearchLocalDb != false;
                    bool looksAtManuals = CustomOptionsPage?.LookForManuals ?? false;
                    var emutypes = EmumoviesPage?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name)?.ToList();
                    // The Cinematix theme video entry is kept out of the image list and becomes
                    // the separate coreDownload flag below.
                    var imagetypes = ImageTypesPage?.ImageTypes?.Where(i => i.Download && i.ImageType != Properties.Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType);
                    var coreDownload = ImageTypesPage?.ImageTypes?.Any(i => i.Download && i.ImageType == Properties.Strings.ValueBigBoxCinematixThemeVideo) == true;
                    bool priorityMeta = OptionsPage?.PrioritizeOrigin == true;
                    // Falls back to the saved default only when the image types page is absent.
                    bool cleanMedia = ImageTypesPage == null ? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches : ImageTypesPage.RemoveRoughMatches;
                    var limitMedia = ImageTypesPage?.MediaLimit;
                    var task = new EaImportTask(duplicates, localDatabase, looksAtManuals, emutypes, imagetypes, coreDownload, priorityMeta, cleanMedia, limitMedia);
                    // A blank platform name files the operations under "Windows".
                    string platform = !String.IsNullOrWhiteSpace(PlatformPage.Platform) ? PlatformPage.Platform : "Windows";
                    // TryAdd never overwrites, so an existing bag for this platform is kept.
                    if (!task.Operations.ContainsKey(platform))
                        task.Operations.TryAdd(platform, new ConcurrentBag<ImportOperation>());
                    // Only checked rows become operations; with none checked, the task holds an
                    // empty bag for the platform.
                    foreach (var Game in Games.Where(g => g.IsSelected).ToList())
                        task.Operations[platform].Add(new EaImportOperation(Game.Game, Game.Title));
                    return task;
                }
            }
            catch (Exception e)
            {
                // After logging, execution runs the finally block and then returns null.
                Root.Logging?.PublishError("Encountered error while building EA import task");
                Root.Logging?.PublishIgnoredException(e);
            }
            finally
            {

                // Runs after success, failure, or a missing platform page alike, saving the wizard
                // choices as defaults on a background thread.
                Root.DataManager.BackgroundReloadSave(() => {
                    // because of the "frozen" issues, this really needs to happen on a background thread
                    foreach (var imageType in WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>())
                        if (Root.DataManager.ImageTypeSettings.TryGetValue(imageType.ImageType, out var settings))
                            settings.IsDefault = imageType.Download;
                        else if (imageType.ImageType == Properties.Strings.ValueBigBoxCinematixThemeVideo)
                            Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = imageType.Download;
                    foreach (var mediaType in WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>())
                    {
                        // A type whose Name contains "cd" or "disc" in any case is keyed by
                        // FriendlyName. Others use ImageType, or FriendlyName when that is null.
                        // Either way the key gets the "EmuMovies " prefix, and only settings that
                        // already exist are updated.
                        var key = $"EmuMovies {(mediaType.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) || mediaType.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase) ? mediaType.Type.FriendlyName : mediaType.Type.ImageType ?? mediaType.Type.FriendlyName)}";
                        if (Root.DataManager.ImageTypeSettings.TryGetValue(key, out var settings))
                            settings.IsDefault = mediaType.Download;
                    }
                    // Each ?? keeps the current default when the page is missing.
                    Root.DataManager.Settings.ImportDefaultLookForPdfFiles = WizardViewModel?.GetPage<EaImportCustomOptionsViewModel>()?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
                    Root.DataManager.Settings.ImportDefaultSearchGamesDatabase = WizardViewModel?.GetPage<EaImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
                    Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
                    // Unlike the lines above this one has no fallback, so a missing image types
                    // page stores null.
                    Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
                });
                
            }
            // Reached only when the platform page is absent or an exception was caught.
            return null;
        }

        public override void OnActivated()
        {
            // Rebuilding on each activation reflects the latest parse, but any earlier checkbox
            // choices are discarded.
            Games.Clear();
            // Rows are built with this page as parent, so their setters can update the count.
            Games.AddRange((WizardViewModel?.GetPage<EaImportAccountParseViewModel>()?.Games ?? new List<EaGame>()).Select(g => new GameRecord(this, g)));
            UpdateGameCount();
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public void UncheckAll()
        {
            m_Updating = true;
            foreach (var Game in Games)
                Game.IsSelected = false;
            m_Updating = false;
            UpdateGameCount();
        }

        public void UpdateGameCount()
        {
            // During bulk loops the caller sends one notification after resetting the flag.
            if (m_Updating)
                return;
            NotifyOfPropertyChange(() => GameCount);
        }

        /// <summary>
        /// Always valid, so Finish is allowed even with no games checked.
        /// </summary>
        public override bool Validate() => true;

        // ===================================== Sub-Classes ======================================
                
        public class GameRecord : PropertyChangedBase {
            /// <summary>
            /// Parent page, called back on every selection change; it may be null.
            /// </summary>
            private readonly EaImportGameSelectViewModel m_Model;
            private bool m_IsSelected;

            public EaGame Game { get; }
            public bool IsInstalled { get; }

            public bool IsSelected
            {
                get { return m_IsSelected; }
                set
                {
                    // Notifies even when the value is unchanged.
                    m_IsSelected = value;

                    NotifyOfPropertyChange(() => IsSelected);
                    m_Model?.UpdateGameCount();
                }
            }

            public string Title { get; set; }

            // ================================== Construction ===================================

            public GameRecord(EaImportGameSelectViewModel parentModel, EaGame game)
            {
                m_Model = parentModel;
                Game = game;
                Title = game.Title;
                IsInstalled = game.IsInstalled;
                // Set through the property, so the parent's count update runs once per row as rows
                // are built.
                IsSelected = game.IsInstalled;
            }
        }
    }
}
