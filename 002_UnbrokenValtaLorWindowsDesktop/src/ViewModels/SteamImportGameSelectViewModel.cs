/*
 * Builds the final Steam import wizard page. It lists the owned Steam games taken from the
 * account-parse page and lets the user tick them one by one, by installed state or by grid
 * highlight. It then turns the ticked games into a SteamImportTask. Each GameRecord calls back
 * into its parent when its tick changes, so the "X of Y selected" label refreshes; bulk operations
 * silence those callbacks with a shared flag and refresh once at the end. GetTask reads options
 * from the platform, metadata and image-type pages and then queues a background save of those
 * choices as import defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Processes;
using static Unbroken.ValtaLor.Windows.Integrations.Steam;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class SteamImportGameSelectViewModel : WizardPageViewModelBase
{
    public string CheckAllLabel => Strings.LabelCheckAll;
    public string CheckInstalledLabel => Strings.LabelCheckInstalled;
    public string CheckNoneLabel => Strings.LabelCheckNone;
    public string CheckUninstalledLabel => Strings.LabelCheckUninstalled;
    /// <summary>
    /// Each read creates a new InlineCommand. Both commands act on the cells highlighted in the
    /// view's DataGrid rather than on the checkboxes themselves.
    /// </summary>
    public ICommand ContextDeselect => new InlineCommand(UncheckHighlighted);
    public ICommand ContextSelect => new InlineCommand(CheckHighlighted);
    public string DeselectContextLabel => Strings.LabelUncheckHighlighted;
    public string GameLabel => Strings.LabelGame;

    public BindableCollection<GameRecord> Games { get; }

    /// <summary>
    /// Formats the ticked and total counts into the label, so with 3 of 10 rows ticked the
    /// arguments are 3 and 10. Bindings learn of changes only through UpdateGameCount.
    /// </summary>
    public string GameCount => string.Format(
        Strings.LabelXOfYGamesSelected,
        Games?.Count(g => g.IsChecked),
        Games?.Count ?? 0
    );

    public string ImportLabel => Strings.LabelImport;

    public string PageContent => Strings.LabelSteamImportReadyToImportMessage;

    /// <summary>
    /// Set while a bulk check runs so that the per-row IsChecked setters do not each raise a
    /// GameCount change. It is cleared before the single refresh at the end.
    /// </summary>
    private bool _suppressCountUpdate;
    public string SelectContextLabel => Strings.LabelCheckHighlighted;

    public SteamImportGameSelectViewModel()
    {
        Title = Strings.LabelReadyToImport;
        Games = new BindableCollection<GameRecord>();
        // Marks this as the last wizard page, with the next button relabelled Finish; Back returns
        // to the image types page.
        IsFinish = true;
        NextButtonLabel = Strings.LabelFinish;
        BackType = typeof(ImportWizardImageTypesViewModel);
    }

    public void CheckAll()
    {
        // Raise suppression first: each IsChecked assignment below calls UpdateGameCount through
        // its row, and one notification at the end is enough.
        _suppressCountUpdate = true;
        foreach (GameRecord game in Games)
        {
            game.IsChecked = true;
        }
        _suppressCountUpdate = false;
        UpdateGameCount();
    }

    public void CheckInstalled()
    {
        _suppressCountUpdate = true;
        foreach (GameRecord game in Games)
        {
            // Ticks installed games and unticks the rest, so earlier ticks on uninstalled games
            // are cleared.
            game.IsChecked = game.IsInstalled;
        }
        _suppressCountUpdate = false;
        UpdateGameCount();
    }

    public void CheckUninstalled()
    {
        _suppressCountUpdate = true;
        foreach (GameRecord game in Games)
        {
            game.IsChecked = !game.IsInstalled;
        }
        _suppressCountUpdate = false;
        UpdateGameCount();
    }

    /// <summary>
    /// Applies a tick state to the rows behind the highlighted cells of the first DataGrid found in
    /// the view, and does nothing if there is no grid. Unlike the bulk methods it leaves
    /// suppression off, so each changed row raises its own count refresh.
    /// </summary>
    private void SetHighlightedChecked(bool isChecked)
    {
        DataGrid dataGrid = FindVisualChildren<DataGrid>(View)?.FirstOrDefault();

        if (dataGrid != null)
        {
            // A row with several highlighted cells is visited once per cell, which only repeats
            // the same assignment. Items that are not GameRecords cast to null and are skipped.
            foreach (GameRecord game in dataGrid.SelectedCells.Select(c => c.Item as GameRecord))
            {
                if (game != null) game.IsChecked = isChecked;
            }
        }
    }

    /// <summary>
    /// Returns null if the platform selection page is missing or if building the task throws; the
    /// exception is logged instead of propagating.
    /// </summary>
    public SteamImportTask GetTask()
    {
        var platformSelect = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();

        if (platformSelect != null)
        {
            // A non-blank ScrapeAs is stored on the platform entry keyed by the trimmed platform
            // name, creating the entry if absent. This runs as a queued background
            // reload-and-save.
            if (!string.IsNullOrWhiteSpace(platformSelect.ScrapeAs))
            {
                Root.DataManager.BackgroundReloadSave(
                    () =>
                    {
                        Root.DataManager.Platforms
                           .GetOrAdd(platformSelect.Platform.Trim(), s => new Platform(s))
                           .ScrapeAs = platformSelect.ScrapeAs.Trim();
                    }
                );
            }

            var options = WizardViewModel.GetPage<SteamImportMetadataOptionsViewModel>();
            var imageTypes = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();

            try
            {
                // The two video types are filtered out of the plain image-type list and passed as
                // separate flags. A flag is false when its entry is absent from the page.
                var task = new SteamImportTask(
                    options.ImportDuplicates,
                    options.SearchLocalDb,
                    imageTypes.ImageTypes
                        .Where(i => i.Download && i.ImageType != Strings.ValueSteamTrailerVideo && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo)
                        .Select(i => i.ImageType),
                    imageTypes.ImageTypes
                        .FirstOrDefault(i => i.ImageType == Strings.ValueSteamTrailerVideo)
                        ?.Download
                        ?? false,
                    imageTypes.ImageTypes
                        .FirstOrDefault(i => i.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                        ?.Download
                        ?? false,
                    options.PrioritizeSteam,
                    imageTypes.RemoveRoughMatches,
                    imageTypes?.MediaLimit
                );

                // A blank or whitespace platform name falls back to "Windows" as the operations
                // key.
                string platform = !string.IsNullOrWhiteSpace(platformSelect.Platform)
                    ? platformSelect.Platform
                    : "Windows";

                // TryAdd ensures a bag exists under the key before the indexer below reads it; an
                // existing bag is kept.
                task.Operations.TryAdd(
                    platform,
                    new ConcurrentBag<ImportOperation>()
                );

                // Only ticked games with a non-blank title become operations.
                foreach (var game in Games.Where(g => g.IsChecked && !string.IsNullOrWhiteSpace(g.Title)))
                {
                    task.Operations[platform].Add(
                        new SteamImportOperation(
                            game.SteamAppId,
                            game.Title,
                            game.HasAchievements,
                            game.PlayTime,
                            game.LastPlayed
                        )
                    );
                }

                return task;
            }
            catch (Exception ex)
            {
                Root.Logging?.PublishError("Encountered error while building Steam import task");
                Root.Logging?.PublishIgnoredException(ex);
            }
            finally
            {
                // Runs after success and after a logged failure alike, so the user's image-type,
                // rough-match, local-database and media-limit choices become the next import's
                // defaults.
                Root.DataManager.BackgroundReloadSave(() => SaveImportDefaults(imageTypes));
            }
        }

        return null;
    }

    /// <summary>
    /// Fills the list only on first activation. Returning to the page with rows already present
    /// keeps the user's ticks instead of rebuilding.
    /// </summary>
    public override void OnActivated()
    {
        if (Games.Count > 0)
        {
            return;
        }

        var games = WizardViewModel.GetPage<SteamImportWizardAccountParseViewModel>()?.Games;

        if (games is { Count: > 0 })
        {
            // Rows are added in name order. Each new row's constructor ticks it when installed and
            // notifies this parent, and one final refresh follows.
            foreach ((int steamAppId, OwnedSteamGameData data) in games.OrderBy(pair => pair.Value.Name))
            {
                Games.Add(new GameRecord(this, steamAppId, data));
            }

            UpdateGameCount();
        }
    }

    public override void OnCancelled()
    {
    }

    public override void OnDeactivated()
    {
    }

    public void UncheckAll()
    {
        _suppressCountUpdate = true;
        foreach (GameRecord game in Games)
        {
            game.IsChecked = false;
        }
        _suppressCountUpdate = false;
        UpdateGameCount();
    }

    /// <summary>
    /// Called by every GameRecord whose tick changes; returns early while a bulk operation holds
    /// the suppression flag.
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
    /// Always valid, so finishing is allowed even with nothing ticked; GetTask then yields a task
    /// whose operations bag is empty.
    /// </summary>
    public override bool Validate()
    {
        return true;
    }

    private void UncheckHighlighted() => SetHighlightedChecked(isChecked: false);
    private void CheckHighlighted() => SetHighlightedChecked(isChecked: true);

    /// <summary>
    /// One selectable row per owned Steam game. Only Title and IsChecked can change; the other
    /// fields are fixed at construction.
    /// </summary>
    public class GameRecord : PropertyChangedBase
    {
        private readonly SteamImportGameSelectViewModel _parent;
        private bool _isChecked;
        private string _title;
        private readonly bool _hasAchievements;
        private readonly bool _isInstalled;
        private readonly DateTime? _lastPlayed;
        private readonly int _playTime;
        private readonly int _steamAppId;

        public bool HasAchievements => _hasAchievements;

        /// <summary>
        /// Every set, even to the same value, notifies the binding and asks the parent to refresh
        /// the selected count.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                NotifyOfPropertyChange(() => IsChecked);
                _parent?.UpdateGameCount();
            }
        }

        public bool IsInstalled => _isInstalled;
        public DateTime? LastPlayed => _lastPlayed;
        public int PlayTime => _playTime;
        public int SteamAppId => _steamAppId;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public GameRecord(
            SteamImportGameSelectViewModel parentModel,
            int steamAppId,
            OwnedSteamGameData data
        )
        {
            // The parent must be assigned before IsChecked is set below, because the setter
            // reports the change to it.
            _parent = parentModel;
            _steamAppId = steamAppId;
            Title = data.Name.Trim();
            // Installed state is looked up through Steam by app id once, here. It must be set
            // before IsChecked copies it as the default tick.
            _isInstalled = Steam.AppIsInstalled(steamAppId.ToString());
            IsChecked = IsInstalled;
            // Stores sixty times the source play time, so a source value of 5 becomes 300.
            _playTime = data.PlayTime * 60;
            _hasAchievements = data.HasAchievements;
            _lastPlayed = data.LastPlayed;
        }
    }

    /// <summary>
    /// Writes the current wizard choices into DataManager settings as defaults for later imports.
    /// It is invoked from GetTask's finally block through a background reload-save.
    /// </summary>
    private void SaveImportDefaults(ImportWizardImageTypesViewModel imageTypesPage)
    {
        // Image types are read from the page again; if the page is missing, the list is empty and
        // no per-type default changes.
        List<ImportWizardImageTypesViewModel.ImageTypeDownload> imageTypes =
            WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.
                                                                            ToList()
         ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();

        foreach (ImportWizardImageTypesViewModel.ImageTypeDownload imageType in imageTypes)
        {
            // Types with a settings entry get their default flag. Types without one are recorded
            // only when they are one of the two video types, each in its own setting; others are
            // ignored.
            if (Root.DataManager.ImageTypeSettings.TryGetValue(
                    imageType.ImageType,
                    out ImageTypeSettings settings
                )
            )
            {
                settings.IsDefault = imageType.Download;
            }
            else
            {
                if (imageType.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                {
                    Root.DataManager.Settings.ImportDefaultCinematicThemeVideo
                        = imageType.Download;
                }
                else if (imageType.ImageType == Strings.ValueSteamTrailerVideo)
                {
                    Root.DataManager.Settings.ImportDefaultSteamTrailerVideo
                        = imageType.Download;
                }
            }
        }

        Root.DataManager.Settings.ImportDefaultRemoveRoughMatches
            = imageTypesPage.RemoveRoughMatches;
        // Keeps the current default if the metadata options page is missing.
        Root.DataManager.Settings.ImportDefaultSearchGamesDatabase
            = WizardViewModel?.GetPage<SteamImportMetadataOptionsViewModel>()
                             ?.SearchLocalDb
           ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
        // Becomes null when the image types page is missing.
        Root.DataManager.Settings.ImportDefaultMediaLimit =
            WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()
                           ?.MediaLimit;
    }
}
