/*
 * Builds the final page of the MS-DOS import wizard, which turns the chosen files and folders into
 * editable game records and then into an import task. On activation it reads the locations from
 * the location-select page and sends folders through collection detection and single files through
 * a local database match. Each result becomes a DosGameRecord holding candidate root folders and
 * startup files, and records that have no candidates are then dropped. GetTask gathers options
 * from the other wizard pages, falling back to saved settings when a page is absent, and adds one
 * operation per complete record. Its finally block writes those choices back as the new defaults.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using Caliburn.Micro;
    using Properties;
    using Unbroken.ValtaLor.Search;
    using Windows.Data;
    using Windows.Processes;

    /// <summary>
    /// View API wrapper for wizard page object.
    /// </summary>
    public class DosImportGameListViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// One record per detected game; the view binds to it through Games, and OnActivated
        /// rebuilds it each time the page is shown.
        /// </summary>
        private readonly BindableCollection<DosGameRecord> _games;

        /// <summary>
        /// Gets an observable collection of extracted records.
        /// </summary>
        public BindableCollection<DosGameRecord> Games { get { return _games; } }

        /// <summary>
        /// Gets the display name of the list of names.
        /// </summary>
        public string NameLabel { get { return Strings.LabelName; } }

        /// <summary>
        /// Gets the page heading contents.
        /// </summary>
        public string PageContent { get { return Strings.MessageReadyToImport; } }

        /// <summary>
        /// Gets the display name of the root folder.
        /// </summary>
        public string RootFolderLabel { get { return Strings.LabelRootFolder; } }

        /// <summary>
        /// Gets the display name of the startup file.
        /// </summary>
        public string StartupFileLabel { get { return Strings.LabelStartupFile; } }

        /// <summary>
        /// Initializes a new instance of the DosImportGameListViewModel class.
        /// </summary>
        public DosImportGameListViewModel ()
        {
            // Marks this as the last wizard page, so the next button reads as Finish.
            Title         = Strings.LabelReadyToImport;
            _games        = new BindableCollection<DosGameRecord>();
            IsFinish      = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        /// <summary>
        /// Gets a list of all possible MS-DOS startup file paths in the provided selected folder.
        /// </summary>
        /// <param name="folder">The folder to search within.</param>
        /// <returns>
        /// An list of all found possible MS-DOS startup file paths.
        /// </returns>
        public static IEnumerable<string> GetAllPossibleDosStartupFilePaths (string folder)
        {
            // Gathers .bat, .exe and .com matches from all subfolders, then sorts the combined
            // list by full path with the default string comparer, so extensions end up
            // interleaved: "C:\G\a.exe" sorts before "C:\G\b.bat".
            var list = new List<string>(Paths.GetFolderFiles(folder, "*.bat", SearchOption.AllDirectories));
            list.AddRange(Paths.GetFolderFiles(folder, "*.exe", SearchOption.AllDirectories));
            list.AddRange(Paths.GetFolderFiles(folder, "*.com", SearchOption.AllDirectories));
            list.Sort();
            return list;
        }

        /// <summary>
        /// Gets the most likely MS-DOS startup file path in the provided selected folder.
        /// </summary>
        /// <param name="folder">The folder to search within.</param>
        /// <returns>
        /// The path to the most likely MS-DOS startup file or null if none found.
        /// </returns>
        public static string? GetMostLikelyDosStartupFilePath (string folder)
        {
            // Unlike GetAllPossibleDosStartupFilePaths there is no sort, so search order decides
            // the pick: every .bat is checked before any .exe, and every .exe before any .com. A
            // folder with GAME.EXE and START.BAT yields START.BAT if that name passes the filter.
            var list = new List<string>(Paths.GetFolderFiles(folder, "*.bat", SearchOption.AllDirectories));
            list.AddRange(Paths.GetFolderFiles(folder, "*.exe", SearchOption.AllDirectories));
            list.AddRange(Paths.GetFolderFiles(folder, "*.com", SearchOption.AllDirectories));

            foreach (var next in list)
            {
                // Lower-casing once lets the ordinal Contains and equality tests below match
                // whatever the file's case; the null guard covers GetFileNameWithoutExtension
                // returning null.
                var name = Path.GetFileNameWithoutExtension(next)?.ToLowerInvariant();
                // The first candidate whose name is at most eight characters and matches none of
                // the substring, prefix, suffix or exact-name exclusions wins. "INSTALL.EXE" fails
                // on "install" and "SETUP.BAT" fails on "setup", while "GAME.EXE" passes.
                // "RACE95.EXE" is rejected because it contains "95", and "LONGNAME9.EXE" is
                // rejected because it has nine characters.
                if (name != null &&
                    name.Length <= 8 &&
                    !name.Contains("dos4g") &&
                    !name.Contains("install") &&
                    !name.Contains("setup") &&
                    !name.Contains("95") &&
                    !name.Contains("readme") &&
                    !name.Contains("restart") &&
                    !name.Contains("help") &&
                    !name.Contains("checkcd") &&
                    !name.StartsWith("_", StringComparison.Ordinal) &&
                    !name.StartsWith("file00", StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith("inst", StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith("disk", StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith("$", StringComparison.Ordinal) &&
                    !name.EndsWith("-hint", StringComparison.OrdinalIgnoreCase) &&
                    name != "doc" &&
                    name != "version" &&
                    name != "adlibg" &&
                    name != "exists" &&
                    name != "sblaster" &&
                    name != "sblast02" &&
                    name != "sblast05" &&
                    name != "sblast07" &&
                    name != "sblast10" &&
                    name != "sbpro" &&
                    name != "sb-sound" &&
                    name != "sbwave" &&
                    name != "sound" &&
                    name != "vesa" &&
                    name != "boot" &&
                    name != "cutrpy" &&
                    name != "bootxms" &&
                    name != "bootems" &&
                    name != "print" &&
                    name != "comio" &&
                    name != "loadpats" &&
                    name != "crc" &&
                    name != "ckmouse" &&
                    name != "checksum" &&
                    name != "cpyright" &&
                    name != "crack" &&
                    name != "adlibm" &&
                    name != "adlib" &&
                    name != "makepath" &&
                    name != "animview" &&
                    name != "catalog" &&
                    name != "bootdisk" &&
                    name != "makedisk" &&
                    name != "autoboot" &&
                    name != "setsound" &&
                    name != "creative" &&
                    name != "bootmkr" &&
                    name != "autoexec" &&
                    name != "makeboot" &&
                    name != "matrox" &&
                    name != "cpu" &&
                    name != "chkvesa" &&
                    name != "temp" &&
                    name != "dm" &&
                    name != "ibmsnds" &&
                    name != "copychar" &&
                    name != "xxxxxxxx" &&
                    name != "demo" &&
                    name != "jzip" &&
                    name != "gwbasic" &&
                    name != "coldemo" &&
                    name != "vendor" &&
                    name != "update" &&
                    name != "waveset" &&
                    name != "config" &&
                    name != "bootmake" &&
                    name != "doc_cd" &&
                    name != "read" &&
                    name != "exist" &&
                    name != "copysave" &&
                    name != "kennwort" &&
                    name != "part_two" &&
                    name != "levedit" &&
                    name != "create" &&
                    name != "instdemo" &&
                    name != "cgaio" &&
                    name != "egaio" &&
                    name != "vgaio" &&
                    name != "graphset" &&
                    name != "instgame" &&
                    name != "audio" &&
                    name != "hdinstal" &&
                    name != "nosound" &&
                    name != "diskfree" &&
                    name != "printme" &&
                    name != "manual" &&
                    name != "modem" &&
                    name != "bootemm" &&
                    name != "patch" &&
                    name != "copyu6" &&
                    name != "mpscopy" &&
                    name != "full" &&
                    name != "trainer" &&
                    name != "autorun" &&
                    name != "verify" &&
                    name != "clipbrd" &&
                    name != "append" &&
                    name != "hd35" &&
                    name != "resetdsk" &&
                    name != "iomodule" &&
                    name != "gravis" &&
                    name != "bootqemm" &&
                    name != "commit" &&
                    name != "insub" &&
                    name != "network" &&
                    name != "coshint" &&
                    name != "win")
                    return next;
            }

            // Reached when the folder has no candidates or all of them are excluded. The record
            // built from this keeps a null StartupFile, and GetTask later skips it.
            return null;
        }

        /// <summary>
        /// Gets the <see cref="DosImportTask"/> for the configured page information.
        /// </summary>
        /// <returns>
        /// The import task.
        /// </returns>
        public DosImportTask GetTask ()
        {
            try
            {
                // Makes sure an "MS-DOS" platform exists in the data manager before the task is
                // built; GetOrAdd leaves an existing entry untouched.
                Root.DataManager.BackgroundReloadSave(() => Root.DataManager.Platforms.GetOrAdd("MS-DOS", s => new Platform(s)));
                // Any wizard page may be absent, so every lookup is null-conditional and each
                // option below has a fallback.
                var movieModel = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
                var imageModel = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>();
                // Uses symbolic links when the move-files page is absent or its copy mode is null.
                var copyMode   = WizardViewModel?.GetPage<ImportWizardMoveFilesViewModel>()?.ImportCopyMode != null ?
                                     WizardViewModel.GetPage <ImportWizardMoveFilesViewModel > ()!.ImportCopyMode : ImportCopyMode.CreateSymbolicLink;
                var customModel = WizardViewModel?.GetPage<DosImportCustomOptionsViewModel>();
                // Options from the custom and metadata pages fall back to the saved settings
                // defaults, except ImportDuplicates, which falls back to false. Folder renaming is
                // forced off under symbolic-link mode whatever the page or setting says. The theme
                // video entry is removed from the image type list and passed as its own flag, and
                // only ticked movie and image types are passed.
                var task = new DosImportTask(copyMode,
                                               customModel?.ImportDuplicates ?? false,
                                               WizardViewModel?.GetPage<DosImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase,
                                               customModel?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles,
                                               customModel?.AutomaticallyMountCDs ?? Root.DataManager.Settings.ImportDefaultAutomaticallyMount,
                                               customModel?.LookForSetups ?? Root.DataManager.Settings.ImportDefaultLookForGameSetupFiles,
                                               customModel?.LookForConfigurations ?? Root.DataManager.Settings.ImportDefaultLookForDosBoxConfFiles,
                                               copyMode != ImportCopyMode.CreateSymbolicLink &&
                                               (customModel?.RenameGameFolders ?? Root.DataManager.Settings.ImportDefaultRenameGameFolders),
                                               movieModel?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name).ToList(),
                                               imageModel?.ImageTypes?.Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType),
                                               imageModel?.ImageTypes?.Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? false,
                                               imageModel?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches,
                                               imageModel?.MediaLimit);
                // Creates the "MS-DOS" operation bag before the loop indexes it; TryAdd keeps any
                // bag that already exists.
                task.Operations.TryAdd("MS-DOS", new ConcurrentBag<ImportOperation>());
                foreach (var next in Games)
                {
                    // Records without a root folder or startup file are skipped instead of
                    // failing, for example when GetMostLikelyDosStartupFilePath found nothing.
                    if (string.IsNullOrWhiteSpace(next.RootFolder) || string.IsNullOrWhiteSpace(next.StartupFile))
                        continue;

                    // StartupFile is stored relative to RootFolder, so the two are joined back
                    // into a full path: "C:\Games\Doom" plus "doom.exe" gives
                    // "C:\Games\Doom\doom.exe".
                    task.Operations["MS-DOS"].Add(new DosImportOperation(next.Title, Path.Combine(next.RootFolder, next.StartupFile), next.RootFolder));
                }

                return task;
            }
            catch ( Exception e )
            {
                // A failure at any step is logged and the method returns null, so callers must
                // handle a null task.
                Root.Logging?.PublishError("Encountered error while building MS-DOS import task");
                Root.Logging?.PublishIgnoredException(e);
                return null;
            } finally
            {
                // Runs whether building succeeded or threw, saving the user's choices as the
                // defaults that the fallbacks above read next time.
                Root.DataManager.BackgroundReloadSave(() =>
                {
                    var imageTypes = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
                    foreach (var i in imageTypes)
                    {
                        // An image type with a stored setting gets its IsDefault updated. The
                        // theme video has no such setting and is saved to its own flag instead,
                        // and other unmatched types are ignored.
                        if (!Root.DataManager.ImageTypeSettings.TryGetValue(i.ImageType, out var setting))
                        {
                            if (i.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                                Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = i.Download;

                            continue;
                        }

                        setting.IsDefault = i.Download;
                    }

                    var movies = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
                    foreach (var movie in movies)
                    {
                        // Builds the settings key from "EmuMovies " plus a name. Types whose Name
                        // contains "cd" or "disc" in any case use their FriendlyName. All other
                        // types use their ImageType, or the FriendlyName when ImageType is null.
                        var typeName = movie.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) || movie.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase) ? "EmuMovies " + movie.Type.FriendlyName : "EmuMovies " + (movie.Type.ImageType ?? movie.Type.FriendlyName);
                        if (!Root.DataManager.ImageTypeSettings.TryGetValue(typeName, out var setting))
                            continue;

                        setting.IsDefault = movie.Download;
                    }

                    var custom = WizardViewModel?.GetPage<DosImportCustomOptionsViewModel>();
                    // Each option keeps its current saved value when the custom page is absent.
                    Root.DataManager.Settings.ImportDefaultLookForPdfFiles           = custom?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
                    Root.DataManager.Settings.ImportDefaultLookForDosBoxConfFiles    = custom?.LookForConfigurations ?? Root.DataManager.Settings.ImportDefaultLookForDosBoxConfFiles;
                    Root.DataManager.Settings.ImportDefaultLookForGameSetupFiles     = custom?.LookForSetups ?? Root.DataManager.Settings.ImportDefaultLookForGameSetupFiles;
                    Root.DataManager.Settings.ImportDefaultAutomaticallyMount        = custom?.AutomaticallyMountCDs ?? Root.DataManager.Settings.ImportDefaultAutomaticallyMount;
                    Root.DataManager.Settings.ImportDefaultRenameGameFolders         = custom?.RenameGameFolders ?? Root.DataManager.Settings.ImportDefaultRenameGameFolders;
                    Root.DataManager.Settings.ImportDefaultSearchGamesDatabase       = WizardViewModel?.GetPage<DosImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
                    Root.DataManager.Settings.ImportDefaultRemoveRoughMatches        = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
                    // MediaLimit is copied with no fallback, so an absent image page stores null.
                    Root.DataManager.Settings.ImportDefaultMediaLimit                = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
                });
            }
        }

        /// <inheritdoc/>
        public override void OnActivated ()
        {
            // Clearing first makes a return visit rebuild the list from the current locations
            // instead of appending duplicates.
            Games.Clear();
            var locations = WizardViewModel?.GetPage<DosImportLocationSelectViewModel>()?
                                              .Locations?.ToList() ?? new List<string>();
            foreach (var location in locations)
            {
                // Directories go through ValidateFolder's collection detection and files through
                // PrepareFile. File.GetAttributes throws if a location no longer exists.
                if ((File.GetAttributes(location) & FileAttributes.Directory) == FileAttributes.Directory)
                    ValidateFolder(location);
                else
                    PrepareFile(location);
            }

            // Removals are collected and applied after the loop, because changing Games while
            // enumerating it would throw. A record kept here can still have a null StartupFile, as
            // long as it has candidates.
            var toRemove = new List<DosGameRecord>();
            foreach (var next in Games)
            {
                if (next.RootFolders.Count <= 0 || next.StartupFiles.Count <= 0)
                    toRemove.Add(next);
            }

            Games.RemoveRange(toRemove);
        }

        /// <inheritdoc/>
        public override void OnCancelled ()
        {
        }

        /// <inheritdoc/>
        public override void OnDeactivated ()
        {
        }

        /// <summary>
        /// Builds a record for a single chosen file by asking the local database to match it
        /// against the names of its own folder, parent and grandparent. The match index picks the
        /// root: 1 means grandparent, 2 means parent and 3 means the file's own folder, and any
        /// other index leaves root null. Without a match, the file's folder is the root and the
        /// folder's name is the title. For C:\Games\Doom\bin\doom.exe with index 2, the root is
        /// C:\Games\Doom.
        /// </summary>
        private void PrepareFile(string file)
        {
            var dir        = new DirectoryInfo(Path.GetDirectoryName(file));
            var parent     = Directory.GetParent(dir.FullName);
            var grandparent = parent == null ? null : Directory.GetParent(parent.FullName);
            var game       = LocalDb.FindDosGameByStartupFileNameAndPossibleTitles(file, grandparent == null ? null : Path.GetFileName(grandparent.FullName), parent == null ? null : Path.GetFileName(parent.FullName), Path.GetFileName(dir.FullName));
            string title;
            string? root;
            if (game != null)
            {
                title = game.Game.Title;
                root  = null;
                if (game.MatchingTitleIndex == 1)
                    root = grandparent.FullName;
                else if (game.MatchingTitleIndex == 2)
                    root = parent.FullName;
                else if (game.MatchingTitleIndex == 3)
                    root = dir.FullName;
            }
            else
            {
                root  = Path.GetDirectoryName(file);
                title = Path.GetFileName(root);
            }

            // All ancestor folders are offered as alternative roots, and the HashSet drops the
            // duplicate when root equals one of them.
            var possibleRoots = new HashSet<string>();
            possibleRoots.Add(root);
            if (grandparent != null)
                possibleRoots.Add(grandparent.FullName);

            if (parent != null)
                possibleRoots.Add(parent.FullName);

            if (dir != null)
                possibleRoots.Add(dir.FullName);

            // Strips the "root\" prefix to get a relative path: "C:\Games\Doom\bin\doom.exe" with
            // root "C:\Games\Doom" becomes "bin\doom.exe". A file outside root keeps its full
            // path.
            var shortFile = file.Replace(root + "\\", string.Empty);
            _games.Add(new DosGameRecord(title, possibleRoots, root
                                       , new[] { shortFile }, shortFile));
        }

        /// <summary>
        /// Decides from top-level contents only whether a folder is one game or a collection of
        /// games. With no .exe, .com, .bat, .bin, .cue or .iso files and more than one subfolder,
        /// each subfolder gets its own record. Otherwise the folder itself is one record. For
        /// example, "C:\DOS" holding only Doom and Keen folders yields two records, while a folder
        /// with a single subfolder yields one record for itself.
        /// </summary>
        private void ValidateFolder(string folder)
        {
            var exes = Paths.GetFolderFiles(folder, "*.exe", SearchOption.TopDirectoryOnly).Length;
            var coms = Paths.GetFolderFiles(folder, "*.com", SearchOption.TopDirectoryOnly).Length;
            var bats = Paths.GetFolderFiles(folder, "*.bat", SearchOption.TopDirectoryOnly).Length;
            var bins = Paths.GetFolderFiles(folder, "*.bin", SearchOption.TopDirectoryOnly).Length;
            var cues = Paths.GetFolderFiles(folder, "*.cue", SearchOption.TopDirectoryOnly).Length;
            var isos = Paths.GetFolderFiles(folder, "*.iso", SearchOption.TopDirectoryOnly).Length;
            var dirs = Directory.GetDirectories(folder).Length;
            if (exes == 0 &&
                coms == 0 &&
                bats == 0 &&
                bins == 0 &&
                cues == 0 &&
                isos == 0 &&
                dirs > 1)
            {
                foreach (var d in Directory.GetDirectories(folder))
                {
                    CollectFolderRecord(d);
                }

                return;
            }

            CollectFolderRecord(folder);
        }

        /// <summary>
        /// Builds one record for a folder, taking the title and startup file from the local
        /// database match when there is one. Otherwise it derives the title from the folder name
        /// and guesses the startup file. The candidates come from the recursive search and are made
        /// relative by removing the "folder\" prefix, and the only root offered is the folder
        /// itself.
        /// </summary>
        private void CollectFolderRecord(string folder)
        {
            var game = LocalDb.FindDosGameByFolderPath(folder);
            var title = game?.Game?.Title ?? NamingHelper.GetTitleFromFileName(Path.GetFileName(folder));
            var roots = new[] {folder};
            var rootFolder = folder;
            var startupFiles = GetAllPossibleDosStartupFilePaths(folder).Select(filePath => filePath.Replace(folder + "\\", string.Empty));
            // The database path is made relative here. GetMostLikelyDosStartupFilePath returns a
            // full path instead, which the DosGameRecord constructor strips against RootFolder.
            var startupFile = game?.FilePath?.Replace(folder + "\\", string.Empty) ??
                          GetMostLikelyDosStartupFilePath(folder);
            _games.Add(new DosGameRecord(title, roots, rootFolder, startupFiles, startupFile));
        }

        /// <inheritdoc/>
        public override bool Validate ()
        {
            // The page never blocks finishing; incomplete records are filtered out in GetTask
            // instead.
            return true;
        }

        /// <summary>
        /// Class DosGameRecord.
        /// Implements the <see cref="Caliburn.Micro.PropertyChangedBase" />.
        /// </summary>
        /// <seealso cref="Caliburn.Micro.PropertyChangedBase" />
        public class DosGameRecord : PropertyChangedBase
        {
            /// <summary>
            /// Holds the selected root folder and startup file next to the lists the view offers as
            /// choices; the constructor ensures each selected value appears in its list.
            /// </summary>
            private string _rootFolder;
            private string _startupFile;
            private string _title;
            private readonly BindableCollection<string> _rootFolders;
            private readonly BindableCollection<string> _startupFiles;

            /// <summary>
            /// Gets and sets the root folder for this game entry.
            /// </summary>
            public string RootFolder
            {
                get { return _rootFolder; }
                set
                {
                    _rootFolder = value;
                    // Raising the change notification lets bound controls refresh when the user
                    // picks another root from RootFolders.
                    NotifyOfPropertyChange(() => RootFolder);
                }
            }

            /// <summary>
            /// Gets the list of folders that could match this game entry.
            /// </summary>
            public BindableCollection<string> RootFolders { get { return _rootFolders; } }

            /// <summary>
            /// Gets and sets the startup file.
            /// </summary>
            public string StartupFile
            {
                get { return _startupFile; }
                set
                {
                    _startupFile = value;
                    NotifyOfPropertyChange(() => StartupFile);
                }
            }

            /// <summary>
            /// Gets the list of files that could match this game entry.
            /// </summary>
            public BindableCollection<string> StartupFiles { get { return _startupFiles; } }

            /// <summary>
            /// Gets and sets the title.
            /// </summary>
            public string Title
            {
                get { return _title; }
                set
                {
                    _title = value;
                    NotifyOfPropertyChange(() => Title);
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DosGameRecord"/> class.
            /// </summary>
            /// <param name="title">The title.</param>
            /// <param name="rootFolders">The possible root folders.</param>
            /// <param name="rootFolder">The root folder.</param>
            /// <param name="startupFiles">The possible startup files.</param>
            /// <param name="startupFile">The startup file.</param>
            public DosGameRecord(string title, IEnumerable<string> rootFolders, string rootFolder, IEnumerable<string> startupFiles, string startupFile)
            {
                // Order matters: RootFolder must be set before StartupFile, because the startup
                // path is made relative by stripping "RootFolder\". For example, root "C:\G" with
                // startup "C:\G\run.bat" gives "run.bat", which is added to StartupFiles if
                // absent.
                Title          = title;
                _rootFolders   = new BindableCollection<string>();
                if ( rootFolders != null )
                    RootFolders.AddRange(rootFolders);

                RootFolder = rootFolder;
                // Contains uses ordinal string equality, so paths differing only in case count as
                // separate entries. A blank root is never added.
                if (!string.IsNullOrWhiteSpace(RootFolder) && !RootFolders.Contains(RootFolder))
                    RootFolders.Add(RootFolder);

                _startupFiles   = new BindableCollection<string>();
                if ( startupFiles != null )
                    StartupFiles.AddRange(startupFiles);

                // A null startup file stays null and is not added to StartupFiles.
                StartupFile = startupFile?.Replace(RootFolder + "\\", string.Empty);
                if (!string.IsNullOrWhiteSpace(StartupFile) && !StartupFiles.Contains(StartupFile))
                    StartupFiles.Add(StartupFile);
            }
        }
    }
}
