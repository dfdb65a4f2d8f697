/*
 * Shows the games found by the account-parse wizard page as a checkable list and turns the checked
 * ones into an Origin import task when the wizard finishes. OnActivated rebuilds the list each
 * time the page is shown. The bulk check methods and the grid context commands change only the
 * IsSelected flags. GetTask reads options from the platform, image-type, EmuMovies, custom-option
 * and metadata pages and files one operation per checked game under a single platform key.
 * Afterwards it saves those options in the background as the new import defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Integrations.Origin.Model;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportGameSelectViewModel : WizardPageViewModelBase
    {
        #region GameRecord
        /// <summary>
        /// Wraps one game as a grid row. Game and IsInstalled are fixed at construction. IsSelected
        /// raises change notification, so checkboxes follow the bulk methods. Title starts as the
        /// game's title, and it is this value, not the game's own, that GetTask passes to the
        /// import operation.
        /// </summary>
        public class GameRecord : PropertyChangedBase
        {
            private readonly OriginGame m_Game;
            private bool m_IsSelected;
            private readonly bool m_IsInstalled;
            private string m_Title;

            public OriginGame Game
            {
                get { return m_Game; }
            }

            public bool IsInstalled
            {
                get { return m_IsInstalled; }
            }

            public bool IsSelected
            {
                get { return m_IsSelected; }
                set
                {
                    m_IsSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }

            public string Title
            {
                get { return m_Title; }
                set
                {
                    m_Title = value; 
                }
            }

            public GameRecord(OriginGame game)
            {
                m_Game = game;
                Title = game.Title;
                m_IsInstalled = game.IsInstalled;
                // Installed games start checked and uninstalled ones start unchecked.
                IsSelected = game.IsInstalled;
            }
        }
        #endregion

        public string CheckAllLabel { get { return Strings.LabelCheckAll; } }
        public string CheckInstalledLabel { get { return Strings.LabelCheckInstalled; } }
        public string CheckNoneLabel { get { return Strings.LabelCheckNone; } }
        public string CheckNotInstalledLabel { get { return Strings.LabelCheckNotInstalled; } }
        /// <summary>
        /// Each read builds a new command around the handler.
        /// </summary>
        public ICommand ContextDeselect { get { return new InlineCommand(ContextDeselect_Exec); } }
        public ICommand ContextSelect { get { return new InlineCommand(ContextSelect_Exec); } }
        public string DeselectContextLabel { get { return Strings.LabelUncheckHighlighted; } }
        public string GameLabel { get { return Strings.LabelGame; } }

        #region Games
        private readonly BindableCollection<GameRecord> m_Games;

        public BindableCollection<GameRecord> Games
        {
            get { return m_Games; }
        }
        #endregion
        
        public string PageContent { get { return Strings.MessageOriginImportReady; } }
        public string SelectContextLabel { get { return Strings.LabelCheckHighlighted; } }
        public string SelectLabel { get { return Strings.LabelSelect; } }

        public OriginImportGameSelectViewModel()
        {
            Title = Strings.LabelReadyToImport;
            m_Games = new BindableCollection<GameRecord>();
            BackType = typeof (OriginImportCustomOptionsViewModel);
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        public void CheckAll()
        {
            foreach (var record in Games)
            {
                record.IsSelected = true;
            }
        }

        /// <summary>
        /// Every record is assigned, so uninstalled games are unchecked rather than left as they
        /// were.
        /// </summary>
        public void CheckInstalled()
        {
            foreach (var record in Games)
            {
                record.IsSelected = record.IsInstalled;
            }
        }

        public void CheckNotInstalled()
        {
            foreach (var record in Games)
            {
                record.IsSelected = !record.IsInstalled;
            }
        }

        /// <summary>
        /// Sets IsSelected on the rows behind the highlighted cells of the first DataGrid found in
        /// the view, and does nothing if no grid is found. A row with several highlighted cells is
        /// set once per cell to the same value. Cells whose item is not a GameRecord are skipped.
        /// </summary>
        private void AddToList(bool select)
        {
            var dg = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
            if (dg != null)
            {
                foreach (var record in dg.SelectedCells.Select(c => c.Item as GameRecord))
                {
                    if (record != null)
                    {
                        record.IsSelected = select;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the platform page is missing or building fails. The finally block
        /// queues UpdateDefaults_Exec in every case, so defaults are saved even when no task is
        /// returned.
        /// </summary>
        public OriginImportTask GetTask()
        {
            try
            {
                var platformPage = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                if (platformPage != null)
                {
                    // Only a non-blank scrape-as value is stored, on the platform entry fetched or
                    // created under the trimmed platform name.
                    if (!string.IsNullOrWhiteSpace(platformPage.ScrapeAs))
                    {
                        Root.DataManager.BackgroundReloadSave(() =>
                        {
                            Root.DataManager.Platforms.GetOrAdd(platformPage.Platform.Trim(), s => new Platform(s)).ScrapeAs = platformPage.ScrapeAs.Trim();
                        });
                    }
                    var imagePage = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                    var customOptions = WizardViewModel?.GetPage<OriginImportCustomOptionsViewModel>();
                    var metadataOptionsPage = WizardViewModel?.GetPage<OriginImportMetadataOptionsViewModel>();
                    var emPage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
                    // If a page is missing, these fall back as follows: duplicates, manuals and
                    // Origin priority become false, the local database search becomes true, and
                    // rough-match removal comes from the saved settings.
                    var importDuplicates = customOptions != null && customOptions.ImportDuplicates;
                    var searchLocalDb = metadataOptionsPage?.SearchLocalDb ?? true;
                    var lookForManuals = customOptions != null && customOptions.LookForManuals;
                    var emMediaTypes = emPage?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name).ToList();
                    // The cinematic theme video entry is kept out of the image types and becomes
                    // the separate downloadMediaTypes flag. For example, if it is the only entry
                    // marked for download, imageTypes is empty and the flag is true.
                    var imageTypes = imagePage?.ImageTypes?.Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType);
                    var downloadMediaTypes = imagePage?.ImageTypes?.Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? false;
                    var prioritizeOrigin = metadataOptionsPage?.PrioritizeOrigin ?? false;
                    var removeRough = imagePage == null ? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches : imagePage.RemoveRoughMatches;
                    var mediaLimit = imagePage?.MediaLimit;

                    var importTask = new OriginImportTask(importDuplicates, searchLocalDb,
                        lookForManuals, emMediaTypes, imageTypes, downloadMediaTypes, prioritizeOrigin, removeRough, mediaLimit);
                    // A blank platform falls back to "Windows".
                    var platform = string.IsNullOrWhiteSpace(platformPage.Platform) ? "Windows" : platformPage.Platform;
                    // A bag is added only if the new task has no entry for this key yet, so the
                    // indexer below finds one.
                    if (!importTask.Operations.ContainsKey(platform))
                    {
                        importTask.Operations.TryAdd(platform, new ConcurrentBag<ImportOperation>());
                    }
                    // The checked records are copied to a list before operations are added.
                    // Records without a game are skipped.
                    foreach (var gameRecord in Games.Where(g => g.IsSelected && g.Game != null).ToList())
                    {
                        importTask.Operations[platform].Add(new OriginImportOperation(gameRecord.Game, gameRecord.Title));
                    }
                    return importTask;
                }
            }
            catch (Exception e)
            {
                Root.Logging?.PublishError("Encountered error while building Origin import task");
                Root.Logging?.PublishIgnoredException(e);
            }
            finally
            {
                Root.DataManager.BackgroundReloadSave(UpdateDefaults_Exec);
            }
            return null;
        }

        /// <summary>
        /// Rebuilding on every activation discards earlier checks, so going back and forward resets
        /// the selection to installed games. Without the parse page, the list is empty.
        /// </summary>
        public override void OnActivated()
        {
            Games.Clear();
            Games.AddRange((WizardViewModel?.GetPage<OriginImportAccountParseViewModel>()?.Games ?? new List<OriginGame>()).Select(g => new GameRecord(g)));
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public void UncheckAll()
        {
            foreach (var record in Games)
            {
                record.IsSelected = false;
            }
        }

        /// <summary>
        /// Always valid, so Finish works even with nothing checked.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        private void ContextDeselect_Exec()
        {
            AddToList(false);
        }

        private void ContextSelect_Exec()
        {
            AddToList(true);
        }

        /// <summary>
        /// Writes the wizard's current choices back as import defaults. An image type that has a
        /// settings entry updates that entry's IsDefault. Among types without an entry, only the
        /// cinematic theme video is stored, in its own setting; the rest are ignored.
        /// </summary>
        private void UpdateDefaults_Exec()
        {
            
            var imageTypes = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
            foreach (var type in imageTypes)
            {
                ImageTypeSettings settings;
                if (Root.DataManager.ImageTypeSettings.TryGetValue(type.ImageType, out settings))
                {
                    settings.IsDefault = type.Download;
                }
                else if (type.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                {
                    Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = type.Download;
                }
            }
            var mediaTypes = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
            foreach (var media in mediaTypes)
            {
                string key;
                // EmuMovies types whose name contains neither "cd" nor "disc" (ignoring case) are
                // keyed by ImageType, falling back to FriendlyName when it is null. Types named
                // with "cd" or "disc" always use FriendlyName. For example, a type named "Disc
                // Art" gets the key "EmuMovies " plus its FriendlyName. Keys with no settings
                // entry are ignored.
                if (!media.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase)
                    && !media.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase))
                {
                    key = "EmuMovies " + (media.Type.ImageType ?? media.Type.FriendlyName);
                }
                else
                {
                    key = "EmuMovies " + media.Type.FriendlyName;
                }
                ImageTypeSettings settings;
                if (Root.DataManager.ImageTypeSettings.TryGetValue(key, out settings))
                {
                    settings.IsDefault = media.Download;
                }
            }
            // When the page is missing, the existing default is kept.
            Root.DataManager.Settings.ImportDefaultLookForPdfFiles = WizardViewModel?.GetPage<OriginImportCustomOptionsViewModel>()?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
            Root.DataManager.Settings.ImportDefaultSearchGamesDatabase = WizardViewModel?.GetPage<OriginImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
            Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
            // The media limit has no fallback, so without the image page it is saved as null.
            Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
        }
    }
}
