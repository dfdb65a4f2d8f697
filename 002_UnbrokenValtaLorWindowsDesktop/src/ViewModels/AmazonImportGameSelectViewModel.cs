/*
 * Shows the games found in the user's Amazon account as a checklist on the wizard's last page, and
 * on Finish turns the checked entries into an AmazonImportTask. OnActivated rebuilds Games from
 * AmazonImportAccountParseViewModel and preselects installed games. The bulk check methods and the
 * context commands then change each GameRecord's IsSelected, and each change passes back through
 * UpdateGameCount to refresh the "x of y selected" text. GetTask reads options from the other
 * wizard pages and queues one import operation per checked game. Its finally block schedules
 * SaveImportDefaults, so those page choices become the next import's defaults.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Controls;
    using Windows.Data;
    using Windows.Integrations.Amazon.Models;
    using Caliburn.Micro;
    using Properties;
    using Windows.Processes;
    
    public class AmazonImportGameSelectViewModel : WizardPageViewModelBase
    {
        #region Constructors

        public AmazonImportGameSelectViewModel()
            : base()
        {
            Title = Strings.LabelReadyToImport;

            _Games = new BindableCollection<GameRecord>();

            // Back returns to the custom options page, and IsFinish with the Finish label makes
            // this the wizard's last page.
            BackType = typeof(AmazonImportCustomOptionsViewModel);

            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        #endregion //Constructors

        #region Fields

        /// <summary>
        /// Set while a bulk check method loops over Games, so that no GameRecord change raises a
        /// GameCount notification. The method then clears it and notifies once: for 200 games that
        /// is one GameCount refresh instead of 200.
        /// </summary>
        private bool m_Updating;
        private readonly BindableCollection<GameRecord> _Games;

        #endregion //Fields

        #region Properties

        public string CheckAllLabel { get { return Strings.LabelCheckAll; } }

        public string CheckInstalledLabel { get { return Strings.LabelCheckInstalled; } }

        public string CheckNoneLabel { get { return Strings.LabelCheckNone; } }

        public string CheckNotInstalledLabel { get { return Strings.LabelCheckNotInstalled; } }

        /// <summary>
        /// Each read returns a new InlineCommand. It acts on the rows highlighted in the view's
        /// DataGrid, not on the checkbox state.
        /// </summary>
        public ICommand ContextDeselect { get { return new InlineCommand(DeselectHighlighted); } }

        public ICommand ContextSelect { get { return new InlineCommand(SelectHighlighted); } }

        public string DeselectContextLabel { get { return Strings.LabelUncheckHighlighted; } }

        public string NameLabel { get { return Strings.LabelName; } }

        public BindableCollection<GameRecord> Games { get { return _Games; } }

        public string GameCount
        {
            // Counts checked records and all records: 3 checked out of 10 passes the arguments 3
            // and 10 to the format string. The total falls back to 0 if Games is null.
            get { return string.Format(Strings.LabelXOfYGamesSelected, Games?.Count(delegate(GameRecord g) { return g.IsSelected; }), Games?.Count ?? 0); }
        }

        public string PageContent { get { return Strings.MessageAmazonImportReady; } }

        public string SelectContextLabel { get { return Strings.LabelCheckHighlighted; } }

        public string SelectLabel { get { return Strings.LabelSelect; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Bulk update pattern shared by CheckAll, CheckInstalled, CheckNotInstalled and
        /// UncheckAll: raise m_Updating, set every record, lower it, then call UpdateGameCount
        /// once.
        /// </summary>
        public void CheckAll()
        {
            m_Updating = true;

            foreach (var game in Games) { game.IsSelected = true; }

            m_Updating = false;
            UpdateGameCount();
        }

        public void CheckInstalled()
        {
            m_Updating = true;

            foreach (var game in Games) { game.IsSelected = game.IsInstalled; }

            m_Updating = false;
            UpdateGameCount();
        }

        public void CheckNotInstalled()
        {
            m_Updating = true;

            foreach (var game in Games) { game.IsSelected = !game.IsInstalled; }

            m_Updating = false;
            UpdateGameCount();
        }

        /// <summary>
        /// Builds the import task from this page and the earlier wizard pages. Returns null when
        /// the platform select page is absent or any step throws; the exception is logged, not
        /// rethrown.
        /// </summary>
        public AmazonImportTask GetTask()
        {
            try
            {
                var platformPage = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                if (platformPage == null) { return null; }

                // A non-blank ScrapeAs is stored on the platform, which is created if missing,
                // inside a background reload-and-save. Both the key and the value are trimmed.
                if (!string.IsNullOrWhiteSpace(platformPage.ScrapeAs))
                {
                    //Change Platform Metadata
                    Root.DataManager.BackgroundReloadSave(delegate
                    {
                        Root.DataManager.Platforms.GetOrAdd(platformPage.Platform.Trim(), delegate(string s) { return new Platform(s); }).ScrapeAs = platformPage.ScrapeAs.Trim();
                    });
                }

                var imagePage = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                var egameCustomOptionsPage = WizardViewModel?.GetPage<AmazonImportCustomOptionsViewModel>();

                var metadataPage = WizardViewModel?.GetPage<AmazonImportMetadataOptionsViewModel>();
                var mediaPage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();

                //Get Values
                var importDuplicates = egameCustomOptionsPage != null && egameCustomOptionsPage.ImportDuplicates;
                // Missing pages fall back to fixed values: with no custom options page duplicates
                // are not imported, and with no metadata page the local database is searched.
                var searchLocalDb = metadataPage == null || metadataPage.SearchLocalDb;
                var media = mediaPage?.MediaTypes?.Where(delegate(ImportWizardEmuMoviesViewModel.MediaType t) { return t.Download; }).Select(delegate(ImportWizardEmuMoviesViewModel.MediaType t) { return t.Type?.Name; }).ToList();
                // The cinematic theme video is removed from the image type list and passed on its
                // own as the imagesPresent flag.
                var images = imagePage?.ImageTypes?.Where(delegate(ImportWizardImageTypesViewModel.ImageTypeDownload i) { return i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo; }).Select(delegate(ImportWizardImageTypesViewModel.ImageTypeDownload i) { return i.ImageType; });
                var imagesPresent = imagePage?.ImageTypes?.Any(delegate(ImportWizardImageTypesViewModel.ImageTypeDownload i) { return i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo; }) ?? false;
                // Without the image page, rough-match removal uses the saved default, while
                // mediaLimit stays null.
                var removeRoughMatches = imagePage?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
                var mediaLimit = imagePage?.MediaLimit;

                var task = new AmazonImportTask(importDuplicates, searchLocalDb, media, images, imagesPresent, removeRoughMatches, mediaLimit);

                // All checked games go under one platform key, which is "Windows" when the
                // wizard's platform is blank. The bag is created only if the task does not already
                // hold that key.
                var platform = string.IsNullOrWhiteSpace(platformPage.Platform) ? "Windows" : platformPage.Platform;
                if (!task.Operations.ContainsKey(platform))
                {
                    task.Operations.TryAdd(platform, new ConcurrentBag<ImportOperation>());
                }

                // Only checked records that carry an AmazonGame are queued. ToList takes a
                // snapshot of the selection before any operations are added.
                foreach (var game in Games.Where(delegate(GameRecord g) { return g.IsSelected && g.Game != null; }).ToList())
                {
                    task.Operations[platform].Add(new AmazonImportOperation(game.Game, game.Title));
                }

                return task;
            }
            catch (Exception e)
            {
                Root.Logging?.PublishError("Encountered error while building Amazon Games import task");
                Root.Logging?.PublishIgnoredException(e);
            }
            finally
            {
                // Runs on every exit, including the early null return and the catch, so page
                // choices are saved as defaults even when no task is built.
                Root.DataManager.BackgroundReloadSave(SaveImportDefaults);
            }

            return null;
        }

        public override void OnActivated()
        {            
            // Rebuilt on each activation, so returning to this page discards earlier check marks
            // and restores the installed-only preselection. A missing parse page gives an empty
            // list.
            Games.Clear();
            Games.AddRange(
                (WizardViewModel?.GetPage<AmazonImportAccountParseViewModel>()?.Games ??
                new List<AmazonGame>())
            .Select(CreateGameRecord));

            // One final notification so GameCount reflects the complete list after AddRange.
            UpdateGameCount();
        }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        public void UncheckAll()
        {
            m_Updating = true;

            foreach (var game in Games) { game.IsSelected = false; }

            m_Updating = false;
            UpdateGameCount();
        }

        public void UpdateGameCount()
        {
            // Skipped during bulk updates; otherwise it tells bindings to read GameCount again.
            if (m_Updating) { return; }

            NotifyOfPropertyChange(() => GameCount);
        }

        public override bool Validate()
        {
            return true;
        }

        private void SetHighlightedSelected(bool value)
        {
            // Uses the first DataGrid found under the attached view, and does nothing if none is
            // found.
            var grid = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
            if (grid == null) { return; }

            // SelectedCells has one entry per highlighted cell, so a row with several highlighted
            // cells is set more than once. Items that are not GameRecords are skipped. m_Updating
            // is not raised here, so each change refreshes GameCount.
            foreach (var game in grid.SelectedCells.Select(delegate(DataGridCellInfo c) { return c.Item as GameRecord; }))
            {
                if (game != null) { game.IsSelected = value; }
            }
        }

        private void DeselectHighlighted()
        {
            SetHighlightedSelected(false);
        }

        private void SelectHighlighted()
        {
            SetHighlightedSelected(true);
        }

        /// <summary>
        /// Writes the wizard's choices back into the DataManager settings so later imports start
        /// from them. It is queued through BackgroundReloadSave from GetTask.
        /// </summary>
        private void SaveImportDefaults()
        {
            var images = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
            foreach (var i in images)
            {
                // Image types with a matching ImageTypeSettings entry take Download as their
                // default. Of the rest, only the cinematic theme video is saved, to its own
                // setting.
                if (!Root.DataManager.ImageTypeSettings.TryGetValue(i.ImageType, out var settings))
                {
                    if (i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) { Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = i.Download; }
                    continue;
                }
                settings.IsDefault = i.Download;
            }

            var media = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
            foreach (var m in media)
            {
                string key;

                // EmuMovies settings are keyed by "EmuMovies " plus a name. Types whose Name
                // contains "cd" or "disc" in any case use FriendlyName; the others prefer
                // ImageType and fall back to FriendlyName. Keys with no settings entry are
                // ignored.
                if (m.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) || m.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase))
                {
                    key = "EmuMovies " + m.Type.FriendlyName;
                }
                else
                {
                    key = "EmuMovies " + (m.Type.ImageType ?? m.Type.FriendlyName);
                }

                if (Root.DataManager.ImageTypeSettings.TryGetValue(key, out var settings))
                {
                    settings.IsDefault = m.Download;
                }
            }

            // The search and rough-match defaults keep their old value when their page is missing.
            // The media limit is always overwritten and becomes null without the image page.
            Root.DataManager.Settings.ImportDefaultSearchGamesDatabase = WizardViewModel?.GetPage<AmazonImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
            Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
            Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
        }

        private GameRecord CreateGameRecord(AmazonGame game)
        {
            return new GameRecord(this, game);
        }
        #endregion //Methods
        
        /// <summary>
        /// One checklist row wrapping an AmazonGame. It keeps a reference to the owning view model
        /// so that selection changes can refresh the count.
        /// </summary>
        public class GameRecord : PropertyChangedBase
        {
            public GameRecord(AmazonImportGameSelectViewModel parentModel, AmazonGame game)
                : base()
            {
                _ParentModel = parentModel;
                _Game = game;
                Title = game.Title;
                _IsInstalled = game.IsInstalled;
                // Installed games start checked. This setter call already reaches the parent's
                // UpdateGameCount.
                IsSelected = game.IsInstalled;
            }

            private readonly AmazonImportGameSelectViewModel _ParentModel;
            private bool _IsSelected;
            private readonly AmazonGame _Game;
            private readonly bool _IsInstalled;
            private string _Title;

            public AmazonGame Game { get { return _Game; } }

            public bool IsInstalled { get { return _IsInstalled; } }

            public bool IsSelected
            {
                get
                {
                    return _IsSelected;
                }
                set
                {
                    _IsSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);

                    // Every selection change asks the parent to recount, which the parent skips
                    // while m_Updating is set.
                    _ParentModel?.UpdateGameCount();
                }
            }

            public string Title
            {
                get
                {
                    return _Title;
                }
                set
                {
                    // Title is copied from the game at construction and raises no change
                    // notification when set.
                    _Title = value;
                }
            }
        }
    }
}
