/*
 * Shows the final wizard page for a GOG import. It turns the games parsed on an earlier page into
 * checkable rows, pre-checking the ones that have an install folder. The user can check rows in
 * bulk, set a platform on highlighted rows from the context menu, or scan a folder to fill in
 * install paths. GetTask reads the options from the other wizard pages and builds a GogImportTask
 * that groups the checked games by platform, then saves those options as defaults in the
 * background. Each row calls back into the page to refresh the selected-count label; bulk
 * operations hold that refresh until their loop ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportGameSelectViewModel
        : WizardPageViewModelBase
    {
        /// <summary>
        /// While true, UpdateGameCount does nothing. Bulk check loops set it so that each row's
        /// IsSelected setter does not raise its own GameCount notification, and then notify once at
        /// the end.
        /// </summary>
        private bool _suppressCountUpdate;
        /// <summary>
        /// Cached on the first AttachView that finds a logical child named "GameGrid".
        /// SetHighlightedPlatform does nothing while this is null.
        /// </summary>
        private DataGrid _gameGrid;
        /// <summary>
        /// Held only while ControlsEnabled is false; the ControlsEnabled setter disposes it every
        /// time it runs.
        /// </summary>
        private WaitCursor _waitCursor;

        #region Properties

        public string CheckAllLabel
        {
            get { return Strings.LabelCheckAll; }
        }

        public string CheckInstalledLabel
        {
            get { return Strings.LabelCheckInstalled; }
        }

        public string CheckNoneLabel
        {
            get { return Strings.LabelCheckNone; }
        }

        public string CheckNotInstalledLabel
        {
            get { return Strings.LabelCheckNotInstalled; }
        }

        /// <summary>
        /// Each read creates a new command. These context commands act on the highlighted grid
        /// rows, not on the checkbox state of all rows.
        /// </summary>
        public ICommand ContextDeselect
        {
            get { return new InlineCommand(DeselectHighlighted); }
        }

        public ICommand ContextSelect
        {
            get { return new InlineCommand(SelectHighlighted); }
        }

        public ICommand ContextSetPlatformCustom
        {
            get { return new ActionCommand(SetPlatformCustom); }
        }

        public ICommand ContextSetPlatformGog
        {
            get { return new ActionCommand(SetPlatformGog); }
        }

        public ICommand ContextSetPlatformMsDos
        {
            get { return new ActionCommand(SetPlatformMsDos); }
        }

        public ICommand ContextSetPlatformWindows
        {
            get { return new ActionCommand(SetPlatformWindows); }
        }

        private bool _controlsEnabled = true;

        /// <summary>
        /// Switches the wizard's Back, Next and Cancel buttons and the wait cursor together.
        /// Scanning sets it to false before queued work and back to true when that work finishes.
        /// </summary>
        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set
            {
                _controlsEnabled = value;

                // The old cursor is disposed before a new one is made, so setting false twice in a
                // row still leaves only one cursor alive.
                _waitCursor?.Dispose();

                if (_controlsEnabled)
                {
                    _waitCursor = null;

                    WizardViewModel.BackEnabled = true;
                    WizardViewModel.NextEnabled = true;
                    WizardViewModel.CancelEnabled = true;
                }
                else
                {
                    _waitCursor = new WaitCursor();

                    WizardViewModel.BackEnabled = false;
                    WizardViewModel.NextEnabled = false;
                    WizardViewModel.CancelEnabled = false;
                }

                NotifyOfPropertyChange(() => ControlsEnabled);
            }
        }

        public string CustomLabel
        {
            get { return Strings.LabelCustomEllipsis; }
        }

        public string DeselectContextLabel
        {
            get { return Strings.LabelUncheckHighlighted; }
        }

        public string FolderLabel
        {
            get { return Strings.LabelFolder; }
        }

        public string GameLabel
        {
            get { return Strings.LabelGame; }
        }

        private readonly BindableCollection<GameRecord> _games = new BindableCollection<GameRecord>();

        public BindableCollection<GameRecord> Games
        {
            get { return _games; }
        }

        /// <summary>
        /// Counts checked rows against all rows. For example, 3 checked out of 10 passes 3 and 10
        /// into the localized format string.
        /// </summary>
        public string GameCount
        {
            get
            {
                return string.Format(
                    Strings.LabelXOfYGamesSelected,
                    Games?.Count(g => g.IsSelected),
                    Games?.Count ?? 0);
            }
        }

        public string GogLabel
        {
            get { return "GOG"; }
        }

        public string MsDosLabel
        {
            get { return "MS-DOS"; }
        }

        public string PageContent
        {
            get { return Strings.MessageGogImportReady; }
        }

        public string PlatformLabel
        {
            get { return Strings.LabelPlatformBare; }
        }

        public string ScanDirectoryLabel
        {
            get { return Strings.LabelScanDirectoryForGames; }
        }

        public string SelectContextLabel
        {
            get { return Strings.LabelCheckHighlighted; }
        }

        public string SelectLabel
        {
            get { return Strings.LabelSelect; }
        }

        public string SetPlatformLabel
        {
            get { return Strings.LabelSetPlatform; }
        }

        public string WindowsLabel
        {
            get { return "Windows"; }
        }

        #endregion Properties

        /// <summary>
        /// This is the last page, so Next acts as Finish, and Back returns to the custom options
        /// page.
        /// </summary>
        public GogImportGameSelectViewModel()
        {
            Title = Strings.LabelReadyToImport;

            BackType = typeof(GogImportCustomOptionsViewModel);
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        #region Methods

        /// <summary>
        /// Only the first grid found is kept; later attaches leave the cached grid in place.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if (_gameGrid == null)
            {
                var model = view as DependencyObject;
                if (model != null)
                {
                    var control = LogicalTreeHelper.FindLogicalNode(model, "GameGrid") as DataGrid;
                    if (control != null)
                    {
                        _gameGrid = control;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set around the loop because each IsSelected assignment would otherwise
        /// notify GameCount once per row. A single notification follows the loop.
        /// </summary>
        public void CheckAll()
        {
            _suppressCountUpdate = true;

            foreach (var game in Games)
            {
                game.IsSelected = true;
            }

            _suppressCountUpdate = false;

            UpdateGameCount();
        }

        /// <summary>
        /// Makes the checked state equal IsInstalled, that is, a non-blank FolderPath. Rows without
        /// a folder are unchecked rather than left as they were.
        /// </summary>
        public void CheckInstalled()
        {
            _suppressCountUpdate = true;

            foreach (var game in Games)
            {
                game.IsSelected = game.IsInstalled;
            }

            _suppressCountUpdate = false;

            UpdateGameCount();
        }

        /// <summary>
        /// This is the inverse of CheckInstalled: rows with a blank FolderPath are checked and rows
        /// with a folder are unchecked.
        /// </summary>
        public void CheckNotInstalled()
        {
            _suppressCountUpdate = true;

            foreach (var game in Games)
            {
                game.IsSelected = !game.IsInstalled;
            }

            _suppressCountUpdate = false;

            UpdateGameCount();
        }

        /// <summary>
        /// Uses the first DataGrid that FindVisualChildren returns for View, not _gameGrid, and
        /// walks the selected cells. A row with several highlighted cells is set more than once to
        /// the same value. There is no suppression here, so each assignment refreshes the count.
        /// </summary>
        private void SetHighlightedSelected(bool selected)
        {
            var control = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
            if (control != null)
            {
                foreach (var record in control.SelectedCells.Select(c => c.Item as GameRecord))
                {
                    if (record != null)
                    {
                        record.IsSelected = selected;
                    }
                }
            }
        }

        /// <summary>
        /// Pages that are absent fall back to these values: duplicates off, local database search
        /// on, manual search off, GOG priority off, and rough-match removal taken from settings. If
        /// building the task throws, the error is logged and null is returned.
        /// </summary>
        public GogImportTask GetTask()
        {
            try
            {
                var imageTypesPage = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                var customOptionsPage = WizardViewModel?.GetPage<GogImportCustomOptionsViewModel>();
                var metaOptionsPage = WizardViewModel?.GetPage<GogImportMetadataOptionsViewModel>();
                var emuMoviesPage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();

                // Build media type list.

                var addDuplicates = customOptionsPage?.ImportDuplicates ?? false;
                var searchGamesDb = metaOptionsPage?.SearchLocalDb ?? true;
                var lookForPdfs = customOptionsPage != null && customOptionsPage.LookForManuals;
                var emuMovies = emuMoviesPage?.MediaTypes?
                    .Where(t => t.Download)
                    .Select(t => t.Type?.Name)
                    .ToList();
                // The Cinematix theme video is removed from the image type list and passed as its
                // own flag. For example, if both it and one other type are marked for download,
                // the list holds only the other type and cinematicThemeVideo is true.
                var imageTypes = imageTypesPage?.ImageTypes?
                    .Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo)
                    .Select(i => i.ImageType);
                var cinematicThemeVideo = imageTypesPage?.ImageTypes?
                    .Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? false;

                // Build initial import task.

                var task = new GogImportTask(
                    addDuplicates,
                    searchGamesDb,
                    lookForPdfs,
                    emuMovies,
                    imageTypes,
                    cinematicThemeVideo,
                    metaOptionsPage != null && metaOptionsPage.PrioritizeGog,
                    imageTypesPage?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches,
                    imageTypesPage?.MediaLimit);

                // Add game entries to import task.

                foreach (var g in Games.Where(g => g.IsSelected && !string.IsNullOrWhiteSpace(g.Title) && !string.IsNullOrWhiteSpace(g.Platform)))
                {
                    // Only checked rows with a non-blank title and platform reach this point;
                    // other rows are left out without any message. Operations are grouped per
                    // platform string, so two Windows rows and one MS-DOS row produce two bags.
                    if (!task.Operations.ContainsKey(g.Platform))
                    {
                        task.Operations.TryAdd(g.Platform, new ConcurrentBag<ImportOperation>());
                    }
                    task.Operations[g.Platform].Add(new GogImportOperation(g.GogAppId, g.Title, g.FolderPath, g.HasAchievements, g.LastPlayed, g.PlayTime));
                }

                return task;
            }
            catch (Exception e)
            {
                Root.Logging?.PublishError("Encountered error while building GOG import task");
                Root.Logging?.PublishIgnoredException(e, null);
            }
            finally
            {
                // Runs whether or not the task was built, so the wizard's choices are stored as
                // defaults even when building fails.
                Root.DataManager.BackgroundReloadSave(() => SaveImportDefaults());
            }
            // Reached only after the catch block has logged an error.
            return null;
        }

        /// <summary>
        /// The rows are rebuilt each time the page is activated, so checks and platform edits are
        /// lost when the user goes back and returns. If the account-parse page is absent, the list
        /// is empty.
        /// </summary>
        public override void OnActivated()
        {
            Games.Clear();

            Games.AddRange((WizardViewModel?.GetPage<GogImportAccountParseViewModel>()?.Games ?? new List<GogImportAccountParseViewModel.GameData>()).Select(g => CreateGameRecord(g)));

            UpdateGameCount();
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        /// <summary>
        /// The browse command's callback writes the chosen folder into a local variable. If the
        /// callback does not run or returns a blank value, nothing happens. The scan itself runs in
        /// queued work while the controls are disabled.
        /// </summary>
        public void ScanDirectory()
        {
            string directory = null;

            var browser = new BrowseFolderCommand(dir => directory = dir, null);
            browser.Execute(null);

            if (!string.IsNullOrWhiteSpace(directory))
            {
                Threading.Invoke(() => ControlsEnabled = false, DispatcherPriority.Input);

                Threading.Queue(() =>
                {
                    // The result is used as a map from GOG app id to install folder. Games found
                    // on disk that have no row are ignored.
                    var games = Gog.GetGogGamesFromDirectory(directory, false);

                    foreach (var game in Games)
                    {
                        // A match sets only the folder and possibly the platform. IsSelected is
                        // not changed, so a row that has just become installed stays unchecked
                        // until the user checks it.
                        if (games.ContainsKey(game.GogAppId))
                        {
                            // Attempt to set the folder path

                            game.FolderPath = games[game.GogAppId];

                            // Check for DOS games

                            if (Directory.GetDirectories(games[game.GogAppId], "dosbox").Length > 0)
                            {
                                // Directory.GetDirectories with the pattern "dosbox" matches only
                                // immediate subfolders of the install folder with that name.
                                game.Platform = "MS-DOS";
                            }
                        }
                    }

                    Threading.Invoke(
                        delegate
                        {
                            ControlsEnabled = true;
                        },
                        DispatcherPriority.Input);
                });
            }
        }

        /// <summary>
        /// A null or blank value means "ask for a custom platform name". Cancelling the prompt or
        /// entering a blank name leaves the rows unchanged. Unlike SetHighlightedSelected, this
        /// walks _gameGrid.SelectedItems, so each highlighted row is set once.
        /// </summary>
        private void SetHighlightedPlatform(string value)
        {
            if (_gameGrid == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(value))
            {
                var model = new TextInputWindowViewModel(
                    Strings.LabelGogCustomPlatformTitle,
                    Strings.LabelGogCustomPlatformMessage,
                    string.Empty,
                    false);

                // Cancelled and Value are read immediately after this call, so the modal dialog
                // must have closed by the time Threading.Invoke returns.
                Threading.Invoke(
                    delegate
                    {
                        new WindowManager().ShowDialog(model);
                    },
                    DispatcherPriority.Input);

                if (!model.Cancelled && !string.IsNullOrWhiteSpace(model.Value))
                {
                    value = model.Value;
                }
                else
                {
                    return;
                }
            }

            foreach (var item in _gameGrid.SelectedItems)
            {
                var record = item as GameRecord;
                if (record != null)
                {
                    record.Platform = value;
                }
            }
        }

        /// <summary>
        /// Uses the same suppress-then-notify pattern as CheckAll, clearing every row's check.
        /// </summary>
        public void UncheckAll()
        {
            _suppressCountUpdate = true;

            foreach (var game in Games)
            {
                game.IsSelected = false;
            }

            _suppressCountUpdate = false;

            UpdateGameCount();
        }

        /// <summary>
        /// Called from every GameRecord.IsSelected assignment once the row has a parent, and by the
        /// bulk methods after they clear the suppress flag.
        /// </summary>
        public void UpdateGameCount()
        {
            if (_suppressCountUpdate)
            {
                return;
            }

            NotifyOfPropertyChange(() => GameCount);
        }

        /// <summary>
        /// The page never blocks Finish; with no rows checked, GetTask still returns a task that
        /// has no operations.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        private void DeselectHighlighted()
        {
            SetHighlightedSelected(false);
        }

        private void SelectHighlighted()
        {
            SetHighlightedSelected(true);
        }

        private void SetPlatformCustom()
        {
            SetHighlightedPlatform(null);
        }

        private void SetPlatformGog()
        {
            SetHighlightedPlatform("GOG");
        }

        private void SetPlatformMsDos()
        {
            SetHighlightedPlatform("MS-DOS");
        }

        private void SetPlatformWindows()
        {
            SetHighlightedPlatform("Windows");
        }

        /// <summary>
        /// Copies the wizard's choices into settings, keeping each existing value when its page is
        /// absent. The exception is ImportDefaultMediaLimit, which is assigned directly and becomes
        /// null when the image types page or its limit is absent.
        /// </summary>
        private void SaveImportDefaults()
        {
            // Save the GOG profile name
            Root.DataManager.Settings.GogProfileName = WizardViewModel?.GetPage<GogImportProfileNameViewModel>()?.ProfileName ?? Root.DataManager.Settings.GogProfileName;

            // Save the image types
            var imageTypes = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
            // Each image type that has matching settings gets its IsDefault set to its Download
            // flag. Types without settings are skipped, except the Cinematix theme video, which is
            // stored in its own setting.
            foreach (var it in imageTypes)
            {
                ImageTypeSettings imageType;
                if (!Root.DataManager.ImageTypeSettings.TryGetValue(it.ImageType, out imageType))
                {
                    if (it.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                    {
                       Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = it.Download;
                    }
                    continue;
                }
                imageType.IsDefault = it.Download;
            }

            // Save the EmuMovies media types
            var emuMediaTypes = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
            // The settings key is "EmuMovies " followed by ImageType, or by FriendlyName when
            // ImageType is null. Names containing "cd" or "disc" in any case use FriendlyName
            // directly. For a type with a null ImageType and FriendlyName "Snap", the key is
            // "EmuMovies Snap". Keys with no settings are ignored.
            foreach (var it in emuMediaTypes)
            {
                string settingsKey;
                if (!it.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) &&
                    !it.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase))
                {
                    settingsKey = $"EmuMovies {it.Type.ImageType ?? it.Type.FriendlyName}";
                }
                else
                {
                    settingsKey = $"EmuMovies {it.Type.FriendlyName}";
                }

                ImageTypeSettings imageType;
                if (Root.DataManager.ImageTypeSettings.TryGetValue(settingsKey, out imageType))
                {
                    imageType.IsDefault = it.Download;
                }
            }

            // Save the import options
            Root.DataManager.Settings.ImportDefaultLookForPdfFiles = WizardViewModel?.GetPage<GogImportCustomOptionsViewModel>()?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
            Root.DataManager.Settings.ImportDefaultSearchGamesDatabase = WizardViewModel?.GetPage<GogImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
            Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
            Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
        }

        #endregion Methods

        /// <summary>
        /// The page is passed in so that the row can refresh the page's selected count when its
        /// check changes.
        /// </summary>
        private GameRecord CreateGameRecord(GogImportAccountParseViewModel.GameData data)
        {
            return new GameRecord(this, data);
        }

        #region Nested Types

        /// <summary>
        /// One grid row. Only IsSelected, FolderPath and Platform raise change notifications. Title
        /// and GogAppId are set silently, and no notification is raised for IsInstalled when
        /// FolderPath changes.
        /// </summary>
        public class GameRecord
            : PropertyChangedBase
        {
            private readonly GogImportGameSelectViewModel _parent;

            private bool _isSelected;
            private string _folderPath;
            private string _platform;
            private readonly string _applicationPath;
            private string _gogAppId;
            private readonly bool _hasAchievements;
            private readonly DateTime? _lastPlayed;
            private readonly int _playTime;

            public string ApplicationPath
            {
                get { return _applicationPath; }
            }

            public string FolderPath
            {
                get { return _folderPath; }
                set
                {
                    _folderPath = value;

                    NotifyOfPropertyChange(() => FolderPath);
                }
            }

            public string GogAppId
            {
                get { return _gogAppId; }
                set { _gogAppId = value; }
            }

            public bool HasAchievements
            {
                get { return _hasAchievements; }
            }

            /// <summary>
            /// This is derived on each read from FolderPath, which the constructor or a directory
            /// scan can set.
            /// </summary>
            public bool IsInstalled
            {
                get { return !string.IsNullOrWhiteSpace(FolderPath); }
            }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;

                    NotifyOfPropertyChange(() => IsSelected);
                    // This call is skipped while _parent is still null during construction.
                    // OnActivated refreshes the count once after adding all rows.
                    _parent?.UpdateGameCount();
                }
            }

            public DateTime? LastPlayed
            {
                get { return _lastPlayed; }
            }

            public string Platform
            {
                get { return _platform; }
                set
                {
                    _platform = value;

                    NotifyOfPropertyChange(() => Platform);
                }
            }

            private string _title;

            public int PlayTime
            {
                get { return _playTime; }
            }

            public string Title
            {
                get { return _title; }
                set { _title = value; }
            }

            /// <summary>
            /// FolderPath must be set before IsSelected, because IsInstalled reads it. For example,
            /// an ApplicationPath of "C:\Games\X\x.exe" gives the folder "C:\Games\X", so the row
            /// starts checked. A blank path gives an empty folder, so the row starts unchecked.
            /// </summary>
            public GameRecord(GogImportGameSelectViewModel parentModel, GogImportAccountParseViewModel.GameData data)
            {
                _applicationPath = data.ApplicationPath;
                FolderPath = !string.IsNullOrWhiteSpace(data.ApplicationPath) ? Path.GetDirectoryName(data.ApplicationPath) : string.Empty;
                IsSelected = IsInstalled;
                GogAppId = data.GogAppId;
                Title = data.Title;
                Platform = data.Platform;
                _hasAchievements = data.HasAchievements;
                _playTime = data.PlayTime;
                _lastPlayed = data.LastPlayed;
                // The parent is assigned last, so the IsSelected assignment above does not notify
                // the page for every row as it is created.
                _parent = parentModel;
            }
        }

        #endregion Nested Types
    }
}
