using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Search;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The last page of an import of files (dropped on the window, or listed on the ROM location page): the games about to be
    /// imported; on finishing, the import task the wizard's pages ask for (ROM files into the chosen platform, or MS-DOS games).
    /// </summary>
    public class DragDropGameSelectViewModel : WizardPageViewModelBase
    {
        private readonly string[] _files;

        public class GameRecord
        {
            public GameRecord(string title, string filePath)
            {
                Title = title;
                FilePath = filePath;
            }

            public string Title { get; }
            public string FilePath { get; }
        }

        public BindableCollection<GameRecord> Games { get; } = new BindableCollection<GameRecord>();

        public string PageContent => Strings.MessageReadyToImport;

        /// <param name="files">The dropped files and folders; null to take the folders and files of the wizard's ROM location page.</param>
        public DragDropGameSelectViewModel(string[] files)
        {
            _files = files;
            Title = Strings.LabelReadyToImport;
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        private IEnumerable<string> Files => (IEnumerable<string>)_files ?? WizardViewModel?.GetPage<RomImportLocationSelectViewModel>()?.Locations?.ToList() ?? new List<string>();

        private bool IsDosImport => WizardViewModel?.GetPage<DragDropImportModeSelectViewModel>()?.Mode == DragDropImportModeSelectViewModel.ImportMode.DosFiles;

        public override void OnActivated()
        {
            Games.Clear();
            if (IsDosImport)
                Games.AddRange(GetDosGames().Select(g => new GameRecord(g.Title, g.StartupFile)));
            else
                Games.AddRange(RomImportTask.GetRomFiles(Files).Select(f => new GameRecord(NamingHelper.GetTitleFromFileName(f), f)));

            NextButtonEnabled = Games.Count > 0;
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => Games.Count > 0;

        /// <summary>The ROM import of the files into the platform chosen in the wizard; null when the files are MS-DOS games.</summary>
        public RomImportTask GetRomTask()
        {
            if (IsDosImport)
                return null;

            var platform = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>()?.Platform;
            if (string.IsNullOrWhiteSpace(platform))
                return null;

            return GetRomTask(WizardViewModel, new Dictionary<string, List<string>> { { platform, Files.ToList() } });
        }

        /// <summary>
        /// The ROM import that the pages of <paramref name="wizard"/> ask for, of the files (and folders) listed by platform.
        /// The games are launched by the emulator chosen in the wizard, else the platform's default emulator; an emulator the
        /// wizard chose to install is installed first, and the BIOS files chosen are copied into the emulator's folder.
        /// </summary>
        public static RomImportTask GetRomTask(WizardViewModel wizard, IDictionary<string, List<string>> filesByPlatform)
        {
            var platformPage = wizard?.GetPage<ImportWizardPlatformSelectViewModel>();
            var metadataPage = wizard?.GetPage<RomImportMetadataOptionsViewModel>();
            var imagePage = wizard?.GetPage<ImportWizardImageTypesViewModel>();
            var moviePage = wizard?.GetPage<ImportWizardEmuMoviesViewModel>();
            var customPage = wizard?.GetPage<DragDropImportCustomOptionsViewModel>();
            var mamePage = wizard?.GetPage<RomImportMameOptionsViewModel>();
            var copyMode = wizard?.GetPage<ImportWizardMoveFilesViewModel>()?.ImportCopyMode ?? ImportCopyMode.None;
            var bezels = wizard?.GetPage<BezelProjectWizardPageViewModel>();
            var bezelOption = bezels != null && bezels.IsApplicable && bezels.DownloadBezels ? bezels.SelectedOption : null;

            var task = new RomImportTask(copyMode,
                customPage?.ImportDuplicates ?? false,
                metadataPage?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase,
                customPage?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles,
                moviePage?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name).ToList(),
                imagePage?.ImageTypes?.Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType).ToList(),
                imagePage?.ImageTypes?.Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? Root.DataManager.Settings.ImportDefaultCinematicThemeVideo,
                imagePage?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches,
                imagePage?.MediaLimit ?? Root.DataManager.Settings.ImportDefaultMediaLimit)
            {
                UseFolderNames = metadataPage?.UseFolderNames ?? false,
                UseMameData = customPage?.UseMameMetadata == true || (mamePage != null && !mamePage.Skipped && mamePage.UseMameData),
                DownloadSystemBezels = bezelOption?.DownloadSystemBezels ?? false,
                DownloadThemeBezels = bezelOption?.DownloadThemeBezels ?? false,
                PreferThemeBezels = bezelOption?.PreferThemeBezels ?? false
            };

            foreach (var pair in filesByPlatform)
            {
                var platform = AddPlatform(pair.Key, platformPage?.Platform == pair.Key ? platformPage.ScrapeAs : null);
                var emulator = GetEmulator(wizard, platform, task);
                task.AddRomFiles(platform, pair.Value, emulator?.Id);
            }

            SaveDefaults(wizard);
            return task;
        }

        /// <summary>The MS-DOS import of the dropped folders and files; null when they are ROM files.</summary>
        public DosImportTask GetDosTask()
        {
            if (!IsDosImport)
                return null;

            AddPlatform("MS-DOS", null);
            var imagePage = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>();
            var moviePage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
            var customPage = WizardViewModel?.GetPage<DragDropImportCustomOptionsViewModel>();
            var copyMode = WizardViewModel?.GetPage<ImportWizardMoveFilesViewModel>()?.ImportCopyMode ?? ImportCopyMode.None;
            var settings = Root.DataManager.Settings;
            var task = new DosImportTask(copyMode,
                customPage?.ImportDuplicates ?? false,
                WizardViewModel?.GetPage<RomImportMetadataOptionsViewModel>()?.SearchLocalDb ?? settings.ImportDefaultSearchGamesDatabase,
                customPage?.LookForManuals ?? settings.ImportDefaultLookForPdfFiles,
                settings.ImportDefaultAutomaticallyMount,
                settings.ImportDefaultLookForGameSetupFiles,
                settings.ImportDefaultLookForDosBoxConfFiles,
                copyMode != ImportCopyMode.CreateSymbolicLink && settings.ImportDefaultRenameGameFolders,
                moviePage?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name).ToList(),
                imagePage?.ImageTypes?.Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType).ToList(),
                imagePage?.ImageTypes?.Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? settings.ImportDefaultCinematicThemeVideo,
                imagePage?.RemoveRoughMatches ?? settings.ImportDefaultRemoveRoughMatches,
                imagePage?.MediaLimit ?? settings.ImportDefaultMediaLimit);

            var operations = task.Operations.GetOrAdd("MS-DOS", p => new ConcurrentBag<ImportOperation>());
            foreach (var game in GetDosGames())
                operations.Add(new DosImportOperation(game.Title, game.StartupFile, game.RootFolder));

            SaveDefaults(WizardViewModel);
            return task;
        }

        private class DosGame
        {
            public string Title;
            public string RootFolder;
            public string StartupFile;
        }

        // Each dropped folder is a game (its startup file the one the games database names, else the likeliest one);
        // a dropped file is the startup file of a game in its folder.
        private List<DosGame> GetDosGames()
        {
            var games = new List<DosGame>();
            foreach (var path in Files)
            {
                if (Directory.Exists(path))
                {
                    var dbGame = LocalDb.FindDosGameByFolderPath(path);
                    var startup = !string.IsNullOrWhiteSpace(dbGame?.FilePath)
                        ? Path.Combine(path, dbGame.FilePath)
                        : DosImportGameListViewModel.GetMostLikelyDosStartupFilePath(path);
                    if (!string.IsNullOrWhiteSpace(startup))
                        games.Add(new DosGame { Title = dbGame?.Game?.Title ?? NamingHelper.GetTitleFromFileName(Path.GetFileName(path.TrimEnd('\\', '/'))), RootFolder = path, StartupFile = startup });
                }
                else if (File.Exists(path))
                {
                    var folder = Path.GetDirectoryName(path);
                    games.Add(new DosGame { Title = NamingHelper.GetTitleFromFileName(Path.GetFileName(folder)), RootFolder = folder, StartupFile = path });
                }
            }

            return games;
        }

        private static string AddPlatform(string name, string scrapeAs)
        {
            name = name.Trim();
            var platform = Root.DataManager.Platforms.GetOrAdd(name, s => new Platform(s));
            if (!string.IsNullOrWhiteSpace(scrapeAs) && string.IsNullOrWhiteSpace(platform.ScrapeAs))
                platform.ScrapeAs = scrapeAs;

            return name;
        }

        // The emulator for the platform's games: the one the wizard installs or chose, else the platform's default one.
        private static Emulator GetEmulator(WizardViewModel wizard, string platform, ImportTask task)
        {
            Emulator emulator = null;
            var controller = wizard?.GetPage<ImportWizardInstallEmulatorViewModel>()?.Controller
                ?? (wizard?.GetPage<ImportWizardInstallRetroArchViewModel>()?.InstallRetroArch == true ? Root.EmulatorPlugins.OfType<RetroArchEmulatorPlugin>().FirstOrDefault() : null);
            if (controller != null)
            {
                var response = controller.InstallEmulator(new InstallEmulatorArgs(platform, (status, details, progress) => { }, () => false, null, null, true));
                if (response.WasSuccess)
                    emulator = response.InstalledEmulator;
                else
                    task.Errors.Add(response.Message ?? controller.EmulatorName);
            }

            var emulatorPage = wizard?.GetPage<ImportWizardEmulatorViewModel>();
            if (emulator == null && emulatorPage?.Emulator != null)
            {
                emulator = emulatorPage.Emulator;
                ApplyEmulatorChoice(emulatorPage, emulator, platform, task);
            }

            emulator = emulator ?? Root.DataManager.GetDefaultEmulatorForPlatform(platform);
            CopyBiosFiles(wizard, emulator, task);
            return emulator;
        }

        // The emulator chosen runs the platform from now on: it gets the platform (with the RetroArch core chosen, downloaded
        // when asked and missing), and its controller gets the import options chosen on the page.
        private static void ApplyEmulatorChoice(ImportWizardEmulatorViewModel page, Emulator emulator, string platform, ImportTask task)
        {
            var core = page.CoreVisibility == System.Windows.Visibility.Visible ? page.Core : null;
            var emulatorPlatform = emulator.Platforms.FirstOrDefault(p => string.Equals(p.Platform, platform, StringComparison.OrdinalIgnoreCase));
            if (emulatorPlatform == null)
            {
                emulatorPlatform = new EmulatorPlatform
                {
                    Emulator = emulator.Id,
                    Platform = platform,
                    CommandLine = string.IsNullOrWhiteSpace(core) ? null : $"-L \"cores\\{core}.dll\"",
                    IsDefault = Root.DataManager.GetDefaultEmulatorForPlatform(platform) == null
                };
                emulator.Platforms.Add(emulatorPlatform);
            }

            core = core ?? LocalDbWindows.GetCommandLineOrCore(true, emulatorPlatform.CommandLine, true);
            if (page.DownloadRetroArchCore && !string.IsNullOrWhiteSpace(core) && !string.IsNullOrWhiteSpace(emulator.ApplicationPath)
                && !File.Exists(Path.Combine(Path.GetDirectoryName(FileHelper.GetFullPath(emulator.ApplicationPath)), "cores", core + ".dll")))
            {
                try
                {
                    RetroArch.DownloadCore(emulator.ApplicationPath, core);
                }
                catch (Exception e)
                {
                    task.Errors.Add(e.Message);
                }
            }

            if (page.EmulatorActions?.Count > 0)
                Root.GetBestEmulatorController(emulator, platform)?.ApplyImportActions(emulator, platform, page.EmulatorActions);
        }

        private static void CopyBiosFiles(WizardViewModel wizard, Emulator emulator, ImportTask task)
        {
            var biosFiles = wizard?.GetPage<ImportWizardEmulatorBiosViewModel>()?.GetBiosFilesToCopy();
            var retroArchBios = wizard?.GetPage<ImportWizardRetroArchBiosViewModel>()?.BiosFilePath;
            if (!string.IsNullOrWhiteSpace(retroArchBios) && File.Exists(retroArchBios) && !string.IsNullOrWhiteSpace(emulator?.ApplicationPath))
            {
                // the RetroArch BIOS page's file goes into RetroArch's system folder
                (biosFiles ??= new Dictionary<EmulatorBiosFile, string>())[new EmulatorBiosFile
                {
                    RelativePath = Path.Combine(RetroArch.GetSystemFolder(FileHelper.GetFullPath(emulator.ApplicationPath)), Path.GetFileName(retroArchBios))
                }] = retroArchBios;
            }

            if (emulator == null || biosFiles == null || biosFiles.Count == 0 || string.IsNullOrWhiteSpace(emulator.ApplicationPath))
                return;

            var folder = Path.GetDirectoryName(FileHelper.GetFullPath(emulator.ApplicationPath));
            foreach (var bios in biosFiles)
            {
                try
                {
                    var target = Path.Combine(folder, bios.Key.RelativePath ?? bios.Key.FileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(bios.Value, target, true);
                }
                catch (Exception e)
                {
                    task.Errors.Add(e.Message);
                }
            }
        }

        // The wizard's choices become the defaults of the next import.
        private static void SaveDefaults(WizardViewModel wizard)
        {
            var imagePage = wizard?.GetPage<ImportWizardImageTypesViewModel>();
            var metadataPage = wizard?.GetPage<RomImportMetadataOptionsViewModel>();
            var customPage = wizard?.GetPage<DragDropImportCustomOptionsViewModel>();
            Root.DataManager.BackgroundReloadSave(() =>
            {
                var settings = Root.DataManager.Settings;
                foreach (var imageType in imagePage?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>())
                {
                    if (Root.DataManager.ImageTypeSettings.TryGetValue(imageType.ImageType, out var setting))
                        setting.IsDefault = imageType.Download;
                    else if (imageType.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                        settings.ImportDefaultCinematicThemeVideo = imageType.Download;
                }

                settings.ImportDefaultSearchGamesDatabase = metadataPage?.SearchLocalDb ?? settings.ImportDefaultSearchGamesDatabase;
                settings.ImportDefaultLookForPdfFiles = customPage?.LookForManuals ?? settings.ImportDefaultLookForPdfFiles;
                settings.ImportDefaultRemoveRoughMatches = imagePage?.RemoveRoughMatches ?? settings.ImportDefaultRemoveRoughMatches;
                if (imagePage != null)
                    settings.ImportDefaultMediaLimit = imagePage.MediaLimit;
            });
        }
    }
}
