/*
 * Final page of the Epic Games import wizard: it lists the games parsed on an earlier page as
 * checkable rows, offers bulk and highlighted-row checking, and turns the choices from every
 * wizard page into an EpicGamesImportTask. OnActivated rebuilds the rows from the parse page each
 * time the page is shown. Each GameRecord calls back into UpdateGameCount when its selection
 * changes. The four bulk methods raise _IsChecking around their loops so the count is refreshed
 * once at the end. GetTask reads the other pages' options, adds one operation per checked game,
 * and in its finally block queues saving those options as import defaults whether or not the build
 * succeeded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class EpicGamesImportGameSelectViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// True only while a bulk check loop runs; UpdateGameCount skips notifications while it is
        /// set, so checking 50 rows raises one GameCount change instead of 50.
        /// </summary>
        private bool _IsChecking;

        public string CheckAllLabel => Properties.Strings.LabelCheckAll;

        public string CheckInstalledLabel => Properties.Strings.LabelCheckInstalled;

        public string CheckNoneLabel => Properties.Strings.LabelCheckNone;

        public string CheckNotInstalledLabel => Properties.Strings.LabelCheckNotInstalled;

        /// <summary>
        /// A new command is created on every read of this property; it affects only rows
        /// highlighted in the grid, not every row.
        /// </summary>
        public ICommand ContextDeselect => new InlineCommand(delegate
        {
            SetHighlightedSelected(value: false);
        });

        public ICommand ContextSelect => new InlineCommand(delegate
        {
            SetHighlightedSelected(value: true);
        });

        public string DeselectContextLabel => Properties.Strings.LabelUncheckHighlighted;

        public string GameLabel => Properties.Strings.LabelGame;

        public BindableCollection<GameRecord> Games { get; } = new BindableCollection<GameRecord>();


        /// <summary>
        /// Counts checked rows and all rows; with 3 of 10 rows checked, the localized label is
        /// formatted with 3 and 10.
        /// </summary>
        public string GameCount => string.Format(Properties.Strings.LabelXOfYGamesSelected, Games?.Count((GameRecord g) => g.IsSelected), Games?.Count ?? 0);

        public string PageContent => Properties.Strings.MessageEpicImportReady;

        public string SelectContextLabel => Properties.Strings.LabelCheckHighlighted;

        public string SelectLabel => Properties.Strings.LabelSelect;

        public EpicGamesImportGameSelectViewModel()
        {
            base.Title = Properties.Strings.LabelReadyToImport;
            // Back returns to the custom options page; this is the finish page, so Next is
            // relabelled Finish.
            base.BackType = typeof(EpicGamesImportCustomOptionsViewModel);
            base.IsFinish = true;
            base.NextButtonLabel = Properties.Strings.LabelFinish;
        }

        /// <summary>
        /// Checks every row; the per-row count updates are suppressed until the loop ends, then one
        /// update is raised.
        /// </summary>
        public void CheckAll()
        {
            _IsChecking = true;
            foreach (GameRecord data in Games)
            {
                data.IsSelected = true;
            }
            _IsChecking = false;
            UpdateGameCount();
        }

        public void CheckInstalled()
        {
            _IsChecking = true;
            foreach (GameRecord data in Games)
            {
                // Replaces each row's selection with its installed flag, so uninstalled rows that
                // were checked become unchecked.
                data.IsSelected = data.IsInstalled;
            }
            _IsChecking = false;
            UpdateGameCount();
        }

        public void CheckNotInstalled()
        {
            _IsChecking = true;
            foreach (GameRecord data in Games)
            {
                // The inverse of CheckInstalled: only uninstalled rows end up checked.
                data.IsSelected = !data.IsInstalled;
            }
            _IsChecking = false;
            UpdateGameCount();
        }

        /// <summary>
        /// Finds the first DataGrid in the page's visual tree and sets IsSelected on the items
        /// behind its highlighted cells. If no grid is found, nothing changes. A row with several
        /// highlighted cells is set once per cell. _IsChecking is not raised here, so each row
        /// refreshes the count itself.
        /// </summary>
        private void SetHighlightedSelected(bool value)
        {
            DataGrid dataGrid = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
            if (dataGrid != null)
            {
                foreach (GameRecord item in from c in dataGrid.SelectedCells.Select((DataGridCellInfo c) => c.Item as GameRecord)
                                          where c != null
                                          select c)
                {
                    item.IsSelected = value;
                }
            }
        }

        /// <summary>
        /// Returns null when the platform page is absent or when building throws; the finally block
        /// still queues the settings save in both cases.
        /// </summary>
        public EpicGamesImportTask GetTask()
        {
            try
            {
                ImportWizardPlatformSelectViewModel page = base.WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                if (page == null)
                {
                    return null;
                }
                // A non-blank scrape-as value is stored on the platform named by the trimmed
                // platform text, creating that platform if it does not exist, in a background
                // reload-and-save.
                if (!string.IsNullOrWhiteSpace(page.ScrapeAs))
                {
                    Root.DataManager.BackgroundReloadSave(delegate
                    {
                        Root.DataManager.Platforms.GetOrAdd(page.Platform.Trim(), (string s) => new Platform(s)).ScrapeAs = page.ScrapeAs.Trim();
                    });
                }
                ImportWizardImageTypesViewModel page2 = base.WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                EpicGamesImportCustomOptionsViewModel page3 = base.WizardViewModel?.GetPage<EpicGamesImportCustomOptionsViewModel>();
                EpicGamesImportMetadataOptionsViewModel page4 = base.WizardViewModel?.GetPage<EpicGamesImportMetadataOptionsViewModel>();
                ImportWizardEmuMoviesViewModel page5 = base.WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
                // Duplicates and manuals default to off when their page or value is missing, while
                // searchLocalDb uses != false and so defaults to on.
                bool importDuplicates = page3?.ForceImportDuplicates == true;
                bool searchLocalDb = page4?.SearchLocalDb != false;
                bool searchForManuals = page3?.LookForManuals == true;
                List<string> emuMovieTypes = page5?.MediaTypes?.Where((ImportWizardEmuMoviesViewModel.MediaType t) => t.Download).Select((ImportWizardEmuMoviesViewModel.MediaType t) => t.Type?.Name).ToList();
                // The cinematic theme video entry is left out of the image types and passed
                // separately as the cinematicVideos flag.
                IEnumerable<string> imageTypes = page2?.ImageTypes?.Where((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.Download && i.ImageType != Properties.Strings.ValueBigBoxCinematixThemeVideo).Select((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.ImageType);
                // The games argument receives every parsed game whether checked or not; only the
                // Operations filled below are limited to checked rows. Rough-match removal falls
                // back to the saved default when the image page is missing.
                var importTask = new EpicGamesImportTask(importDuplicates: importDuplicates, searchLocalDb: searchLocalDb, searchForManuals: searchForManuals, emuMovieTypes: emuMovieTypes, imageTypes: imageTypes, cinematicVideos: page2?.ImageTypes?.Any((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.Download && i.ImageType == Properties.Strings.ValueBigBoxCinematixThemeVideo) == true, prioritizeEpicGamesMetadata: page4?.PrioritizeEpicGamesMetadata == true, games: (from g in Games
                                                              where g?.Game != null
                                                              select g.Game).ToList(), removeRoughMatches: page2?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches, limit: page2?.MediaLimit);
                // Operations are keyed by platform name, and "Windows" is used when the platform
                // text is blank.
                string text = (string.IsNullOrWhiteSpace(page.Platform) ? "Windows" : page.Platform);
                if (!importTask.Operations.ContainsKey(text))
                {
                    importTask.Operations.TryAdd(text, new ConcurrentBag<ImportOperation>());
                }
                // Adds one EpicGamesImportOperation per checked row, carrying the game's id and
                // title.
                foreach (EpicGame item in (from g in Games
                                           where g.IsSelected && g?.Game != null
                                           select g?.Game).ToList())
                {
                    importTask.Operations[text].Add(new EpicGamesImportOperation(item.GameId, item.Title));
                }
                return importTask;
            }
            catch (Exception exc)
            {
                // Errors are logged rather than rethrown, and the caller gets null.
                Root.Logging?.PublishError("Encountered error while building Epic Games import task");
                Root.Logging?.PublishIgnoredException(exc, null);
                return null;
            }
            finally
            {
                // Runs after every path through the try, including the early null return, and
                // persists the current wizard choices as defaults for the next import.
                Root.DataManager.BackgroundReloadSave(delegate
                {
                    WizardViewModel wizardViewModel = base.WizardViewModel;
                    List<ImportWizardImageTypesViewModel.ImageTypeDownload> list = ((wizardViewModel == null) ? null : wizardViewModel.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList()) ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
                    foreach (ImportWizardImageTypesViewModel.ImageTypeDownload item in list)
                    {
                        // Only image types already present in the settings get their default flag
                        // updated. The cinematic entry, when it is not such a type, is stored in
                        // its own setting, and any other name is ignored.
                        if (Root.DataManager.ImageTypeSettings.TryGetValue(item.ImageType, out var value))
                        {
                            value.IsDefault = item.Download;
                        }
                        else if (item.ImageType == Properties.Strings.ValueBigBoxCinematixThemeVideo)
                        {
                            Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = item.Download;
                        }
                    }
                    WizardViewModel wizardViewModel2 = base.WizardViewModel;
                    List<ImportWizardEmuMoviesViewModel.MediaType> list2 = ((wizardViewModel2 != null) ? wizardViewModel2.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() : null) ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
                    foreach (ImportWizardEmuMoviesViewModel.MediaType item2 in list2)
                    {
                        // Media type names containing "cd" or "disc" in any case are keyed by
                        // friendly name. A type named "DiscArt" becomes "EmuMovies " plus its
                        // FriendlyName, and other types use their ImageType, falling back to the
                        // friendly name. Keys not already in the settings are skipped.
                        string key = ((item2.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) || item2.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase)) ? ("EmuMovies " + item2.Type.FriendlyName) : ("EmuMovies " + (item2.Type.ImageType ?? item2.Type.FriendlyName)));
                        if (Root.DataManager.ImageTypeSettings.TryGetValue(key, out var value2))
                        {
                            value2.IsDefault = item2.Download;
                        }
                    }
                    Settings settings = Root.DataManager.Settings;
                    WizardViewModel wizardViewModel3 = base.WizardViewModel;
                    bool? lookForManuals;
                    if (wizardViewModel3 == null)
                    {
                        lookForManuals = null;
                    }
                    else
                    {
                        EpicGamesImportCustomOptionsViewModel page = wizardViewModel3.GetPage<EpicGamesImportCustomOptionsViewModel>();
                        lookForManuals = page?.LookForManuals;
                    }
                    // Each option falls back to the current saved value, so a missing page leaves
                    // that default unchanged.
                    settings.ImportDefaultLookForPdfFiles = lookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
                    Settings settings2 = Root.DataManager.Settings;
                    WizardViewModel wizardViewModel4 = base.WizardViewModel;
                    bool? searchLocalDb = wizardViewModel4?.GetPage<EpicGamesImportMetadataOptionsViewModel>()?.SearchLocalDb;
                    settings2.ImportDefaultSearchGamesDatabase = searchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
                    Settings settings3 = Root.DataManager.Settings;
                    WizardViewModel wizardViewModel5 = base.WizardViewModel;
                    bool? removeRoughMatches;
                    if (wizardViewModel5 == null)
                    {
                        removeRoughMatches = null;
                    }
                    else
                    {
                        ImportWizardImageTypesViewModel page2 = wizardViewModel5.GetPage<ImportWizardImageTypesViewModel>();
                        removeRoughMatches = page2?.RemoveRoughMatches;
                    }
                    settings3.ImportDefaultRemoveRoughMatches = removeRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
                    Settings settings4 = Root.DataManager.Settings;
                    WizardViewModel wizardViewModel6 = base.WizardViewModel;
                    // Unlike the options above, the media limit has no fallback: a missing image
                    // page stores null.
                    settings4.ImportDefaultMediaLimit = ((wizardViewModel6 == null) ? null : wizardViewModel6.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit);
                });
            }
        }

        /// <summary>
        /// Rebuilding on every activation discards selections made on an earlier visit, so each row
        /// starts again from its installed state.
        /// </summary>
        public override void OnActivated()
        {
            Games.Clear();
            // Each GameRecord's constructor already triggers count updates; the call below
            // refreshes once after all rows are added.
            Games.AddRange((base.WizardViewModel?.GetPage<EpicGamesImportParseViewModel>()?.Games ?? new List<EpicGame>()).Select((EpicGame g) => new GameRecord(this, g)));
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
            _IsChecking = true;
            foreach (GameRecord data in Games)
            {
                data.IsSelected = false;
            }
            _IsChecking = false;
            UpdateGameCount();
        }

        public void UpdateGameCount()
        {
            if (!_IsChecking)
            {
                NotifyOfPropertyChange(() => GameCount);
            }
        }

        public override bool Validate()
        {
            // Always valid, so Finish is never blocked by this page even with no rows checked.
            return true;
        }

        /// <summary>
        /// Row wrapper around a parsed EpicGame that copies its title and installed flag and
        /// reports selection changes to the owning page.
        /// </summary>
        public class GameRecord : PropertyChangedBase
        {
            private readonly EpicGamesImportGameSelectViewModel _parentModel;

            private bool _isSelected;

            public EpicGame Game { get; }

            public bool IsInstalled { get; }

            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    _isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                    // The parent is notified even when the value is unchanged; the parent ignores
                    // this while a bulk loop is running.
                    _parentModel?.UpdateGameCount();
                }
            }

            public string Title { get; set; }

            public GameRecord(EpicGamesImportGameSelectViewModel parentModel, EpicGame game)
            {
                _parentModel = parentModel;
                Game = game;
                Title = game.Title;
                IsInstalled = game.IsInstalled;
                // Assigned through the setter, so installed games start checked and the parent's
                // count is refreshed during construction.
                IsSelected = game.IsInstalled;
            }
        }
    }
}
