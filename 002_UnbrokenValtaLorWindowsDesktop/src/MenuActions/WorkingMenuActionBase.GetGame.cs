/*
 * Builds one library Game from a single import operation and its task, or returns null when the
 * import fails, is a duplicate, or is merged into a game already in the library. The code handles
 * ROM, DOS, Steam, Windows, GOG, Epic Games, Amazon, EA, Uplay and Xbox imports by testing the
 * runtime types of the task and the operation. A single setGame object is filled in stages: launch
 * path and source fields, ROM metadata fallbacks, per-store duplicate checks, LocalDb and store
 * metadata with image queuing, merging into an existing same-title game, file copying or moving,
 * and finally detection of manuals, DOSBox configs, mounts and setup programs. Many of the later
 * stages fill only empty fields, unless the task's prioritize flag for that store is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;
using Unbroken.ValtaLor.Windows.Integrations.Gog.Models;
using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public abstract partial class WorkingMenuActionBase : MenuActionBase
    {
        /// <summary>
        /// Returns the new Game, or null when nothing new should be added. emuMoviesDownloads must
        /// not be null, because its Count is read near the end of the method. themeVideosList and
        /// themeVideosPass are used only when both are present. platform serves as the game's
        /// platform name and as a key into Root.DataManager.Platforms. Along the way the method can
        /// change shared state: it can update existing games, add controllers to the shared
        /// GameControllers collection, add messages to task.Errors and task.TaskResults, and queue
        /// image downloads.
        /// </summary>
        protected Game GetGame(ImportOperation operation, ImportTask task, List<EmuMoviesSearchResult> emuMoviesDownloads, string platform,
            Dictionary<string, List<string>> themeVideosList, string themeVideosPass)
        {
            // Each of these casts yields null unless the task has that type. The rest of the
            // method tests these variables for null to choose the branch for each source, so the
            // order of the if/else chains below decides which branch wins.
            var romImportTask = task as RomImportTask;
            var dosImportTask = task as DosImportTask;
            var steamImportTask = task as SteamImportTask;
            var windowsImportTask = task as WindowsImportTask;
            var gogImportTask = task as GogImportTask;
            var epicGamesImportTask = task as EpicGamesImportTask;
            var uplayImportTask = task as UplayImportTask;
            var xboxImportTask = task as XboxImportTask;
            var eaImportTask = task as EaImportTask;
            var amazonImportTask = task as AmazonImportTask;

            // These are the matching casts of the operation. Some branches below require both the
            // task cast and the operation cast (Epic, Amazon, GOG). Others test only the operation
            // (EA, Uplay, Xbox), so those branches run whatever the task's type is.
            var amazonImportOperation = operation as AmazonImportOperation;
            var gogImportOperation = operation as GogImportOperation;
            var romImportOperation = operation as RomImportOperation;
            var dosImportOperation = operation as DosImportOperation;
            var steamImportOperation = operation as SteamImportOperation;
            var eaImportOperation = operation as EaImportOperation;
            var epicGamesImportOperation = operation as EpicGamesImportOperation;
            var uplayImportOperation = operation as UplayImportOperation;
            var xboxImportOperation = operation as XboxImportOperation;

            // ReleaseDate starts as null so that the later "fill only if missing" steps (the ??
            // assignment for the ROM year, HasValue for the LocalDb date, and the null checks for
            // GOG and EA) treat the date as unknown. ApplicationPath starts empty so that the
            // string checks on it work before any branch sets it.
            var setGame = new Game();
            setGame.ReleaseDate = null;
            setGame.ApplicationPath = string.Empty;
            // This flag becomes true only when MAME data produced at least one combined-file
            // result. While it is true, the LocalDb match does not replace the developer, the
            // genres or the title when those already have values.
            bool preferMameMetadata = false;

            // The Epic library entry is resolved once, here, because it is needed in three later
            // places: the launch-state branch, the Epic metadata and image block, and the
            // BulkImageDownloader calls. It stays null when the id is blank, when the key is
            // missing, or when the stored entry is null.
            EpicGame epicGame = null;
            if (epicGamesImportOperation != null && !string.IsNullOrWhiteSpace(epicGamesImportOperation.EpicGameId))
            {
                if (epicGamesImportTask?.GamesLibrary?.ContainsKey(epicGamesImportOperation.EpicGameId) == true &&
                    epicGamesImportTask.GamesLibrary[epicGamesImportOperation.EpicGameId] != null)
                {
                    epicGame = epicGamesImportTask.GamesLibrary[epicGamesImportOperation.EpicGameId];
                }
            }

            if (epicGamesImportOperation != null && epicGamesImportTask != null)
            {
                if (string.IsNullOrWhiteSpace(epicGamesImportOperation.EpicGameId))
                {
                    task.Errors.Add(string.Format(Strings.ErrorMissingEpicGameId, epicGamesImportOperation.Name));
                    return null;
                }

                setGame.ApplicationPath = string.Format("com.epicgames.launcher://apps/{0}?action=launch&silent=true", epicGamesImportOperation.EpicGameId);
                // The ContainsKey test comes before the indexer so that an id missing from the
                // library yields Installed = false instead of a lookup on a missing key.
                setGame.Installed = epicGamesImportTask.GamesLibrary.ContainsKey(epicGamesImportOperation.EpicGameId) && epicGamesImportTask.GamesLibrary[epicGamesImportOperation.EpicGameId].IsInstalled;
                setGame.Status = "Imported from Epic Games";
                setGame.Source = "Epic Games";
            }
            else if (amazonImportTask != null && amazonImportOperation != null)
            {
                setGame.ApplicationPath = string.Format("amazon-games://play/{0}",
                    amazonImportOperation.Game.GameId);
                setGame.Installed = amazonImportOperation.Game.IsInstalled;
                setGame.Status = "Imported from Amazon Games";
                setGame.Source = "Amazon Games";
            }
            else if (gogImportTask != null && gogImportOperation != null)
            {
                // A GOG game with no folder path has no local files to scan, so it keeps an empty
                // launch path. The later GOG merge code derives Installed from whether FolderPath
                // or ApplicationPath is blank.
                if (string.IsNullOrWhiteSpace(gogImportOperation.FolderPath))
                {
                    setGame.ApplicationPath = string.Empty;
                }
                else
                {
                    // Every .lnk shortcut under the install folder, searched recursively, is
                    // collected. GetGogStartShortcut picks the main one from this list. If it
                    // returns nothing, the game keeps an empty ApplicationPath, and RootFolder and
                    // GogAppId are not set here.
                    var executableFiles =
                        Paths.GetFolderFiles(gogImportOperation.FolderPath, "*.lnk", SearchOption.AllDirectories);
                    var gogGameStart = GetGogStartShortcut(executableFiles);
                    if (!string.IsNullOrEmpty(gogGameStart))
                    {
                        setGame.ApplicationPath = FileHelper.GetRelativePath(gogGameStart);
                        setGame.RootFolder = FileHelper.GetRelativePath(Path.GetDirectoryName(gogGameStart));
                        setGame.GogAppId = gogImportOperation.GogAppID;
                    }

                    // Each shortcut other than the chosen start shortcut becomes an additional
                    // application. All of these get priority 2 and carry the same GOG app id as
                    // the game.
                    foreach (var file in executableFiles)
                    {
                        if (file == gogGameStart)
                        {
                            continue;
                        }

                        var app = new AdditionalApplication(setGame.Id);
                        app.ApplicationPath = FileHelper.GetRelativePath(file);
                        app.Priority = 2;
                        app.GogAppId = gogImportOperation.GogAppID;

                        var filename = Path.GetFileNameWithoutExtension(file);

                        // The shortcut name is lowercased and matched against known patterns to
                        // choose a label. For example, "DOSBox Config" gets the DOSBox config
                        // label, "Launch Multiplayer" gets the multiplayer label, and "Launch
                        // Settings Tool" gets the settings label. Any other name, such as
                        // "Readme", is used as-is for the name.
                        if (filename.ToLower().StartsWith("dosbox config"))
                        {
                            app.Name = Strings.LabelGogDosboxConfig;
                        }
                        else if (filename.ToLower().StartsWith("launch") && filename.ToLower().Contains("multiplayer"))
                        {
                            app.Name = Strings.LabelGogMultiplayer;
                        }
                        else if (filename.ToLower().StartsWith("launch") && filename.ToLower().Contains("settings"))
                        {
                            app.Name = Strings.LabelGogSettings;
                        }
                        else
                        {
                            app.Name = filename;
                        }

                        setGame.AdditionalApplications.Add(app);
                    }
                }
                // Play time, last played date and the achievements flag are copied even when no
                // folder path exists, so a GOG game that is owned but not installed still keeps
                // its play history.
                setGame.PlayTime = gogImportOperation.PlayTime;
                setGame.LastPlayedDate = gogImportOperation.LastPlayed;
                setGame.HasGogAchievements = gogImportOperation.HasAchievements;
            }
            else if (eaImportOperation != null)
            {
                // An EA operation with no game object returns null here. No error is added to the
                // task in this case. This branch tests only the operation, not eaImportTask.
                if (eaImportOperation.Game == null)
                {
                    return null;
                }

                // EA data provides the launch path directly, along with the install state, the app
                // id and the registry key. These are stored as OriginAppId and OriginInstallPath.
                // The later EA merge code copies these two values onto the additional application
                // it creates.
                setGame.ApplicationPath = eaImportOperation.Game.ApplicationPath;
                setGame.Installed = eaImportOperation.Game.IsInstalled;
                setGame.Status = "Imported from EA";
                setGame.Source = "EA";
                setGame.OriginAppId = eaImportOperation.Game.AppId;
                setGame.OriginInstallPath = eaImportOperation.Game.RegistryKey;
                setGame.PlayTime = (int)eaImportOperation.Game.PlayTime;
                setGame.LastPlayedDate = eaImportOperation.Game.LastPlayed;
            }
            else if (uplayImportOperation != null)
            {
                setGame.ApplicationPath = string.Format("uplay://launch/{0}", uplayImportOperation.UplayGameId);
                setGame.Installed = uplayImportOperation.IsInstalled;
                if (uplayImportTask?.GamesLibrary?.ContainsKey(uplayImportOperation.UplayGameId ?? string.Empty) ==
                    true)
                {
                    if (!string.IsNullOrWhiteSpace(uplayImportTask.GamesLibrary[uplayImportOperation.UplayGameId].SortTitle) && setGame.Title == uplayImportTask.GamesLibrary[uplayImportOperation.UplayGameId].Name)
                    {
                        setGame.SortTitle = uplayImportTask.GamesLibrary[uplayImportOperation.UplayGameId].SortTitle;
                    }
                }
                setGame.Status = "Imported from Uplay";
                setGame.Source = "Uplay";
            }
            else if (xboxImportOperation != null)
            {
                setGame.ApplicationPath = string.Concat("xbox://", xboxImportOperation.XboxGameId);
                setGame.Installed = xboxImportOperation.IsInstalled;
                setGame.Status = "Imported from Xbox/Microsoft Store";
                setGame.Source = "Xbox/Microsoft Store";
            }
            else
            {
                // This branch covers every remaining import: ROM, DOS, Steam, Windows and any
                // other task type. The first split is on whether the ROM task uses MAME data.
                if (romImportTask?.UseMameData == true)
                {
                    // Combined multi-file ROM sets are expanded here only when the task leaves
                    // files in place (CopyMode None) and there are two or more names. When files
                    // are being copied or moved, the same expansion runs again after the move near
                    // the end of the method, so that paths point at the targets.
                    if (romImportOperation?.CombinedRomFileNames != null &&
                        romImportOperation.CombinedRomFileNames.Count > 1 &&
                        task.CopyMode == ImportCopyMode.None)
                    {
                        // Each file name is turned into a MAME descriptor and the list is ordered
                        // by the user's configured regions. The first descriptor after ordering
                        // becomes the main game, and the rest become alternative versions.
                        // preferMameMetadata is set true only when this list is not empty.
                        var fileDescriptorResults = romImportOperation.CombinedRomFileNames.Select(GetCombinedMameFileResult)
                            .ToList();
                        fileDescriptorResults = RomFile.PrioritizeMameFiles(fileDescriptorResults, Root.DataManager.Settings.Regions);
                        var priorityNumber = 1;
                        preferMameMetadata = fileDescriptorResults.Any();

                        foreach (var fileDescriptorResult in fileDescriptorResults)
                        {
                            var additionalApp = new AdditionalApplication(setGame.Id);

                            additionalApp.ApplicationPath = FileHelper.GetRelativePath(fileDescriptorResult.FilePath);
                            if (!string.IsNullOrEmpty(romImportOperation.EmulatorId))
                            {
                                additionalApp.UseEmulator = true;
                                additionalApp.EmulatorId = romImportOperation.EmulatorId;
                            }

                            additionalApp.Version = fileDescriptorResult.Version;
                            additionalApp.Region = fileDescriptorResult.Region;
                            // The entry's label uses the MAME version when there is one, and falls
                            // back to the file path otherwise. For example, a descriptor with
                            // Version "Rev 1" yields the play-version label filled with "Rev 1".
                            additionalApp.Name = string.Format(CultureInfo.CurrentCulture, Strings.LabelPlayVersion,
                                string.IsNullOrWhiteSpace(fileDescriptorResult.Version)
                                    ? fileDescriptorResult.FilePath
                                    : fileDescriptorResult.Version);
                            // Priorities follow the region-sorted order: 1, 2, 3 and so on. So the
                            // preferred regional file also gets the lowest priority number.
                            additionalApp.Priority = priorityNumber;
                            additionalApp.Publisher = fileDescriptorResult.Publisher;
                            additionalApp.Developer = fileDescriptorResult.Developer;
                            additionalApp.Status = fileDescriptorResult.Status;

                            // A year becomes January 1 of that year only when it parses as an
                            // integer above 1000. For example, "1994" gives 1994-01-01. Strings
                            // like "199?" fail to parse and are skipped, and "0" is rejected by
                            // the range check.
                            if (!string.IsNullOrEmpty(fileDescriptorResult.Year) && int.TryParse(fileDescriptorResult.Year, out var year) && year > 1000)
                            {
                                additionalApp.ReleaseDate = new DateTime(year, 1, 1);
                            }

                            priorityNumber++;

                            setGame.AdditionalApplications.Add(additionalApp);

                            // The first prioritized descriptor also supplies the main game's
                            // launch path and its MAME metadata. The title's " - " is turned into
                            // ": ", so "Street Fighter - The Movie" becomes "Street Fighter: The
                            // Movie".
                            if (fileDescriptorResult == fileDescriptorResults[0])
                            {
                                setGame.ApplicationPath = FileHelper.GetRelativePath(fileDescriptorResult.FilePath);
                                setGame.Region = fileDescriptorResult.Region;
                                setGame.Version = fileDescriptorResult.Version;
                                setGame.CloneOf = fileDescriptorResult.CloneOf;
                                setGame.Title = fileDescriptorResult.Name?.Replace(" - ", ": ");
                                setGame.Publisher = fileDescriptorResult.Publisher;
                                setGame.Developer = fileDescriptorResult.Developer;
                                setGame.Series = fileDescriptorResult.Series;
                                setGame.PlayMode = fileDescriptorResult.PlayMode;
                                setGame.Status = fileDescriptorResult.Status;
                                setGame.GenresString = fileDescriptorResult.Genre;
                                setGame.Source = fileDescriptorResult.Source;
                            }
                        }
                    }
                    else
                    {
                        setGame.ApplicationPath = steamImportOperation != null
                            ? string.Format(CultureInfo.InvariantCulture, "steam://rungameid/{0}",
                                steamImportOperation.Id)
                            : FileHelper.GetRelativePath(operation.FilePath);
                    }
                }
                else if (romImportOperation?.CombinedRomFileNames != null &&
                    romImportOperation.CombinedRomFileNames.Count > 1 &&
                    task.CopyMode == ImportCopyMode.None)
                {
                    // For non-MAME combined ROM sets, each file name becomes a RomFile and the
                    // list is ordered by the configured regions. UseFolderNames changes how
                    // version, name and title are derived: the containing folder is used instead
                    // of the file name.
                    var fileDescriptorResults = romImportOperation.CombinedRomFileNames.Select(CreateCombinedRomFile)
                        .ToList();
                    fileDescriptorResults = RomFile.PrioritizeFiles(fileDescriptorResults, Root.DataManager.Settings.Regions);
                    var priorityNumber = 1;

                    foreach (var fileDescriptorResult in fileDescriptorResults)
                    {
                        var additionalApp = new AdditionalApplication(setGame.Id);

                        additionalApp.ApplicationPath = FileHelper.GetRelativePath(fileDescriptorResult.FileName);
                        if (!string.IsNullOrEmpty(romImportOperation.EmulatorId))
                        {
                            additionalApp.UseEmulator = true;
                            additionalApp.EmulatorId = romImportOperation.EmulatorId;
                        }

                        additionalApp.Version = RomFile.GetRomVersion(fileDescriptorResult.FileName, romImportTask?.UseFolderNames == true);
                        additionalApp.Region = fileDescriptorResult.Region;
                        additionalApp.Name = fileDescriptorResult.GetAdditionalAppName(romImportTask?.UseFolderNames == true);
                        additionalApp.Priority = priorityNumber;
                        // Disc and side numbers are parsed from the source file name, so
                        // multi-disc sets keep their disc order on the additional applications.
                        additionalApp.Disc = NamingHelper.ParseDiscNumberFromFileName(fileDescriptorResult.FileName, out var sideA, out var sideB);
                        additionalApp.SideA = sideA;
                        additionalApp.SideB = sideB;
                        priorityNumber++;

                        setGame.AdditionalApplications.Add(additionalApp);

                        if (fileDescriptorResult == fileDescriptorResults[0])
                        {
                            setGame.ApplicationPath = FileHelper.GetRelativePath(fileDescriptorResult.FileName);
                            setGame.Region = fileDescriptorResult.Region;
                            setGame.Version = RomFile.GetRomVersion(fileDescriptorResult.FileName, romImportTask?.UseFolderNames == true);
                            // The title comes from the folder name when UseFolderNames is set, and
                            // from the file name otherwise. When the platform is known to the data
                            // manager, its ScrapeAs name is passed; otherwise the raw platform
                            // string is passed.
                            var platformBase = Root.DataManager.Platforms.TryGetValue(platform, out var value) ? value : null;
                            setGame.Title = NamingHelper.GetTitleFromFileName(romImportTask?.UseFolderNames == true ? Path.GetDirectoryName(fileDescriptorResult.FileName) : fileDescriptorResult.FileName,
                                null, platformBase?.ScrapeAs ?? platform, romImportTask?.UseFolderNames == true)?.Replace(" - ", ": ");
                        }
                        else
                        {
                            // A result message is logged for every file after the first. These
                            // messages use the title that was set when the first descriptor was
                            // processed, so that first descriptor must be handled before the
                            // others.
                            romImportTask.TaskResults.Add(string.Format(Strings.MessageAddedAppGamePlatformFile, setGame.Title, platform, Path.GetFullPath(fileDescriptorResult.FileName)));
                        }
                    }
                }
                else
                {
                    // Ordinary single-file imports end up here: a Steam URI for Steam operations,
                    // or the operation's file path made relative for everything else.
                    setGame.ApplicationPath = steamImportOperation != null
                        ? string.Format(CultureInfo.InvariantCulture, "steam://rungameid/{0}",
                            steamImportOperation.Id)
                        : FileHelper.GetRelativePath(operation.FilePath);
                }
            }


            // If no branch supplied a title, the operation's name is used, with " - " turned into
            // ": ". For example, "Doom - Episode 1" becomes "Doom: Episode 1".
            setGame.Title = string.IsNullOrEmpty(setGame.Title)
                ? operation.Name.Replace(" - ", ": ")
                : setGame.Title;
            setGame.Platform = platform;
            // The property pattern also requires romImportTask to be non-null. Only non-MAME ROM
            // imports derive the version from the file path here, and only when no version was set
            // earlier.
            if (romImportOperation != null && romImportTask is { UseMameData: false })
            {
                // Imported MAME titles will already have their Version and Region
                setGame.Version = string.IsNullOrEmpty(setGame.Version)
                    ? RomFile.GetRomVersion(romImportOperation.FilePath, romImportTask.UseFolderNames)
                    : setGame.Version;
            }

            // A version that equals the title, ignoring case, carries no extra information and is
            // cleared. For example, Title "Beta" with Version "beta" leaves Version empty.
            if (!string.IsNullOrEmpty(setGame.Version) &&
                setGame.Version.Equals(setGame.Title, StringComparison.OrdinalIgnoreCase))
            {
                setGame.Version = string.Empty;
            }

            // Region, developer, publisher, series, play mode and clone-of each keep any value
            // already set and otherwise fall back to the ROM operation. For imports that are not
            // ROM imports, these fallbacks evaluate to null.
            setGame.Region = !string.IsNullOrEmpty(setGame.Region) ? setGame.Region : romImportOperation?.Region;
            setGame.Developer = !string.IsNullOrEmpty(setGame.Developer)
                ? setGame.Developer
                : romImportOperation?.Developer;
            setGame.Publisher = !string.IsNullOrEmpty(setGame.Publisher)
                ? setGame.Publisher
                : romImportOperation?.Publisher;
            setGame.Series = !string.IsNullOrEmpty(setGame.Series) ? setGame.Series : romImportOperation?.Series;
            setGame.PlayMode = !string.IsNullOrEmpty(setGame.PlayMode)
                ? setGame.PlayMode
                : romImportOperation?.PlayMode;
            // When Status is still empty, the ROM status is title-cased with the current culture,
            // so "good" becomes "Good". Without a ROM operation, Status becomes an empty string.
            setGame.Status = !string.IsNullOrEmpty(setGame.Status)
                ? setGame.Status
                : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(romImportOperation?.Status ?? string.Empty);
            setGame.CloneOf = !string.IsNullOrEmpty(setGame.CloneOf)
                ? setGame.CloneOf
                : romImportOperation?.CloneOf;

            // Check if we can get the region from the filename
            if (string.IsNullOrEmpty(setGame.Region))
            {
                // The region is taken from the file name only when every earlier source left it
                // empty. A file name that yields no region leaves Region unchanged.
                var filenameRegion = NamingHelper.GetRegionFromFileName(operation.FilePath);
                if (!string.IsNullOrEmpty(filenameRegion))
                {
                    setGame.Region = filenameRegion;
                }
            }

            // A parsable ROM year becomes January 1 of that year, but only if no release date was
            // set earlier. Unlike the MAME descriptor path, no lower bound is checked here.
            if (!string.IsNullOrEmpty(romImportOperation?.Year) &&
                int.TryParse(romImportOperation.Year, out var releaseYear))
            {
                setGame.ReleaseDate = setGame.ReleaseDate ?? new DateTime(releaseYear, 1, 1);
            }

            // Status and flags are now set per task type. ROM imports record the emulator id, or
            // an empty string if there is none. A still-empty status becomes the ROM status, or
            // the imported-ROM label when an emulator is set.
            if (romImportTask != null)
            {
                setGame.EmulatorId = romImportOperation?.EmulatorId ?? string.Empty;
                if (string.IsNullOrEmpty(setGame.Status))
                {
                    setGame.Status = romImportOperation?.Status ??
                                     (!string.IsNullOrEmpty(romImportOperation?.EmulatorId)
                                         ? Strings.ValueImportedRom
                                         : string.Empty);
                }
            }
            else if (dosImportTask != null)
            {
                // DOS imports are always flagged to run in DOSBox. The imported-DOS status
                // replaces whatever status was set before.
                setGame.UseDosBox = true;
                setGame.Status = Strings.ValueImportedDosGame;
            }
            else if (steamImportTask != null)
            {
                // Steam and Windows task types overwrite Status, and Steam also sets Source,
                // whatever earlier code set.
                setGame.Status = "Imported from Steam";
                setGame.Source = "Steam";
            }
            else if (windowsImportTask != null)
            {
                setGame.Status = "Imported Windows Game";
            }
            else if (gogImportTask != null)
            {
                setGame.Status = "Imported from GOG";
                setGame.Source = "GOG";
                // The GOG app id is assigned here again, because the shortcut branch above sets it
                // only when a start shortcut was found.
                setGame.GogAppId = gogImportOperation.GogAppID;
            }

            if (dosImportOperation != null)
            {
                // For DOS imports the root folder comes from the operation. The manual, config,
                // mount and setup searches at the end of the method scan this folder.
                setGame.RootFolder = FileHelper.GetRelativePath(dosImportOperation.RootFolderPath);
            }

            // The added and modified dates share one timestamp.
            setGame.DateModified = setGame.DateAdded = DateTime.Now;

            // Duplicate checks run before any LocalDb or network work, so skipped games cost no
            // lookups. Each store is checked by its own id. All of these checks are bypassed when
            // task.Duplicates is true.
            if (steamImportOperation != null)
            {
                if (!task.Duplicates && Root.DataManager.ContainsSteamAppId(steamImportOperation.Id))
                {
                    return null;
                }

                // Steam install state is read by app id, as a string. Play time, last played date
                // and achievements come from the operation.
                setGame.Installed = Steam.AppIsInstalled(steamImportOperation.Id.ToString());
                setGame.PlayTime = steamImportOperation.PlayTime;
                setGame.LastPlayedDate = steamImportOperation.LastPlayed;
                setGame.HasSteamAchievements = steamImportOperation.HasAchievements;
            }
            else if (amazonImportTask != null && amazonImportOperation != null)
            {
                if (!task.Duplicates && Root.DataManager.ContainsAmazonGameId(amazonImportOperation.Game.GameId))
                {
                    return null;
                }
            }
            else if (gogImportTask != null && !task.Duplicates)
            {
                // For GOG, an existing game is first looked up by GOG app id, and gameBase is
                // filled through the ref parameter. When a Game is found, it is updated in place
                // and null is returned, so the import never creates a second GOG record for that
                // id.
                GameBase gameBase = null;
                if (Root.DataManager.ContainsGogAppId(gogImportOperation.GogAppID, ref gameBase))
                {
                    if (gameBase is Game game1)
                    {
                        // The top-level fields are refreshed only when the game itself carries
                        // this GOG id. Last played keeps the later date and play time keeps the
                        // larger value. For example, existing play time 120 and imported 90 leaves
                        // 120.
                        if (game1.GogAppId == gogImportOperation.GogAppID)
                        {
                            game1.Installed = !string.IsNullOrWhiteSpace(gogImportOperation.FolderPath);
                            game1.ApplicationPath = setGame.ApplicationPath;
                            game1.HasGogAchievements = gogImportOperation.HasAchievements;

                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (game1.LastPlayedDate == null || game1.LastPlayedDate < gogImportOperation.LastPlayed)
                                {
                                    game1.LastPlayedDate = gogImportOperation.LastPlayed;
                                }
                            }

                            if (game1.PlayTime < gogImportOperation.PlayTime)
                            {
                                game1.PlayTime = gogImportOperation.PlayTime;
                            }

                            gogImportTask.RecordsUpdated++;
                        }

                        // Additional applications that IsGogAdditionalApplication accepts get the
                        // same refresh, including the new launch path. RecordsUpdated is
                        // incremented once for each of them.
                        foreach (var app in game1.AdditionalApplications.Where(IsGogAdditionalApplication))
                        {
                            app.Installed = !string.IsNullOrWhiteSpace(gogImportOperation.FolderPath);
                            app.ApplicationPath = setGame.ApplicationPath;
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            gogImportTask.RecordsUpdated++;
                        }

                        // New shortcut applications from this import are added only when no
                        // existing application has the same path. Each one added increments
                        // AdditionalAppsCreated.
                        if (setGame.AdditionalApplications?.Count > 0)
                        {
                            foreach (var app in setGame.AdditionalApplications)
                            {
                                if (game1.AdditionalApplications.All(application => application.ApplicationPath != app.ApplicationPath)) // Only add if it's missing
                                {
                                    game1.AdditionalApplications.Add(app);
                                    gogImportTask.AdditionalAppsCreated++;
                                }
                            }
                        }

                        game1.DateModified = DateTime.Now;
                        return null;
                    }
                }

                // When no game matched by GOG id, a game with the same launch path is looked up
                // next. The ref variable is reused, so gameBase may still hold the earlier
                // lookup's value if this call does not set it.
                if (Root.DataManager.ContainsGameApplicationPath(setGame.ApplicationPath, ref gameBase))
                {
                    if (gameBase is Game game1)
                    {
                        var added = false;
                        // A game whose own path matches, or additional apps whose paths match, are
                        // stamped with the GOG id and refreshed. Either case sets added, which
                        // suppresses creating a new entry below.
                        if (game1.ApplicationPath == setGame.ApplicationPath)
                        {
                            game1.GogAppId = gogImportOperation.GogAppID;
                            game1.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            game1.HasGogAchievements = gogImportOperation.HasAchievements;

                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (game1.LastPlayedDate == null || game1.LastPlayedDate < gogImportOperation.LastPlayed)
                                {
                                    game1.LastPlayedDate = gogImportOperation.LastPlayed;
                                }
                            }

                            if (game1.PlayTime < gogImportOperation.PlayTime)
                            {
                                game1.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        foreach (AdditionalApplication app in game1.AdditionalApplications.Where(x => x.ApplicationPath == setGame.ApplicationPath))
                        {
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        // When nothing matched, the game first gets an entry built from its own
                        // fields, at position 0, if it has no additional applications yet, so its
                        // original launch remains selectable. The GOG entry is then appended with
                        // the current count and the GOG label.
                        if (!added) // The original gets a change for addition via the code above, if it gets added now it's a duplicate
                        {
                            if (game1.AdditionalApplications.Count == 0)
                            {
                                game1.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(game1.Id, game1, 0, game1.Region, game1.Version));
                            }

                            var app = AdditionalApplication.GetFromGame(game1.Id, game1, game1.AdditionalApplications.Count,
                                game1.Region, Strings.ValueGog);
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            app.ApplicationPath = setGame.ApplicationPath;
                            app.Status = setGame.Status;
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            // AdditionalAppsCreated is incremented only when TryAdd reports that
                            // the entry was actually added.
                            if (game1.AdditionalApplications.TryAdd(app))
                            {
                                gogImportTask.AdditionalAppsCreated++;
                            }
                        }

                        if (setGame.AdditionalApplications?.Count > 0)
                        {
                            foreach (var app in setGame.AdditionalApplications)
                            {
                                if (game1.AdditionalApplications.All(application => application.ApplicationPath != app.ApplicationPath)) // Only add if it's missing
                                {
                                    game1.AdditionalApplications.Add(app);
                                    gogImportTask.AdditionalAppsCreated++;
                                }
                            }
                        }

                        game1.DateModified = DateTime.Now;
                        return null;
                    }
                }
            }
            else if (epicGamesImportOperation != null)
            {
                // Epic, EA, Uplay and Xbox imports are skipped when their store id is already in
                // the library, unless duplicates are allowed.
                if (!task.Duplicates && Root.DataManager.ContainsEpicGameId(epicGamesImportOperation.EpicGameId))
                {
                    return null;
                }
            }
            else if (eaImportOperation != null)
            {
                if (!task.Duplicates && Root.DataManager.ContainsOriginId(eaImportOperation.Game.AppId))
                {
                    return null;
                }
            }
            else if (uplayImportOperation != null)
            {
                if (!task.Duplicates && Root.DataManager.ContainsUplayGameId(uplayImportOperation.UplayGameId))
                {
                    return null;
                }
            }
            else if (xboxImportOperation != null)
            {
                if (!task.Duplicates && Root.DataManager.ContainsXboxGameId(xboxImportOperation.XboxGameId))
                {
                    return null;
                }
            }
            else
            {
                // Imports that are not from a store are skipped when the title and platform or the
                // launch path already exist. Windows imports are never blocked by these two
                // checks.
                if (windowsImportTask == null && !task.Duplicates && Root.DataManager.ContainsGameTitleAndPlatform(setGame.Title, platform))
                {
                    return null;
                }

                if (windowsImportTask == null && !task.Duplicates && Root.DataManager.ContainsGameApplicationPath(setGame.ApplicationPath))
                {
                    return null;
                }
            }

            // The valid platform name is computed outside the search block because the controller
            // lookup further down also uses it.
            var validPlatformName = LocalDb.GetValidPlatformName(platform);
            var gameFoundInLocalDb = false;
            LocalDbSearchResult dbItem = null;
            // Everything from the search to the controller records runs inside one try. Any
            // failure adds a single search error naming the operation's file path and leaves
            // setGame with what it had.
            if (task.SearchLocalDb)
            {
                try
                {
                    List<SearchResult> results;
                    // Steam games are looked up by app id, and the first result is taken directly
                    // as the match. GOG titles are searched under MS-DOS and then Windows, with
                    // the first results passed into the second call. Other imports search by
                    // title, path and valid platform name.
                    if (steamImportOperation != null)
                    {
                        results = LocalDb.SearchBySteamAppId(steamImportOperation.Id, setGame.Title);
                        dbItem = results.FirstOrDefault() as LocalDbSearchResult;
                    }
                    else if (gogImportTask != null)
                    {
                        results = LocalDb.Search(setGame.Title, null, "MS-DOS");
                        results = LocalDb.Search(setGame.Title, null, "Windows", results);
                    }
                    else
                    {
                        results = LocalDb.Search(setGame.Title, setGame.ApplicationPath, validPlatformName);
                    }

                    if (results.Count > 0)
                    {
                        // The first pass looks for an exact match of the comparison form of the
                        // title, against either a result's title or one of its alternate titles.
                        // The first result that matches wins.
                        if (dbItem == null)
                        {
                            var siblingLookup =
                                NamingHelper.GetTitleForComparing(setGame.Title);
                            foreach (var result in results)
                            {
                                if (NamingHelper.GetTitleForComparing(result.Title)
                                        .Equals(siblingLookup) ||
                                    result is LocalDbSearchResult dbszItem &&
                                    dbszItem.Game.AlternateTitles.Any(a =>
                                        NamingHelper.GetTitleForComparing(a.Title)
                                            .Equals(siblingLookup)))
                                {
                                    dbItem = (LocalDbSearchResult)result;
                                    break;
                                }
                            }
                        }

                        // The second pass runs only if the exact pass found nothing. It accepts a
                        // result whose comparison title, or one of whose alternate titles,
                        // contains the imported title's comparison form.
                        if (dbItem == null)
                        {
                            var siblingLookup =
                                NamingHelper.GetTitleForComparing(setGame.Title);
                            foreach (var result in results)
                            {
                                if (NamingHelper.GetTitleForComparing(result.Title)
                                        .Contains(siblingLookup) ||
                                    result is LocalDbSearchResult dbszItem &&
                                    dbszItem.Game.AlternateTitles.Any(a =>
                                        NamingHelper.GetTitleForComparing(a.Title)
                                            .Contains(siblingLookup)))
                                {
                                    dbItem = (LocalDbSearchResult)result;
                                    break;
                                }
                            }
                        }

                        if (dbItem != null)
                        {
                            var item = dbItem.Game;
                            // For GOG imports, the status records which LocalDb platform, MS-DOS
                            // or Windows, the matched entry belongs to.
                            if (gogImportTask != null && item.Platform == "MS-DOS")
                            {
                                setGame.Status = "Imported from GOG for MS-DOS";
                            }
                            else if (gogImportTask != null && item.Platform == "Windows")
                            {
                                setGame.Status = "Imported from GOG for Windows";
                            }
                            // The LocalDb developer replaces the current one unless MAME metadata
                            // is preferred and a developer is already present.
                            setGame.Developer = !preferMameMetadata ||
                                string.IsNullOrEmpty(setGame.Developer)
                                ? item.Developer
                                : setGame.Developer;
                            // The rating, star rating and vote count from LocalDb overwrite any
                            // existing values.
                            setGame.Rating = item.Esrb;
                            setGame.CommunityStarRating = item.CommunityRating;
                            setGame.CommunityStarRatingTotalVotes = item.CommunityRatingCount;
                            if (!setGame.ReleaseDate.HasValue)
                            {
                                // DateTime.MinValue in the LocalDb entry means it has no date, so
                                // it is stored as null. An existing release date is never replaced
                                // here.
                                setGame.ReleaseDate = item.ReleaseDate != DateTime.MinValue
                                    ? (DateTime?)item.ReleaseDate : null;
                            }
                            if (string.IsNullOrEmpty(setGame.Publisher))
                            {
                                setGame.Publisher = item.Publisher;
                            }

                            if (string.IsNullOrEmpty(setGame.Platform))
                            {
                                setGame.Platform = item.Platform;
                            }

                            setGame.ValtaLorDbId = item.ValtaLorDbId;

                            // LocalDb genres are merged without duplicates, unless MAME metadata
                            // is preferred and genres were already set.
                            if (!preferMameMetadata ||
                                string.IsNullOrEmpty(setGame.GenresString))
                            {
                                foreach (var genre in item.Genres)
                                {
                                    if (!setGame.Genres.Contains(genre))
                                    {
                                        setGame.Genres.Add(genre);
                                    }
                                }
                            }

                            // The LocalDb title replaces the imported title unless MAME metadata
                            // is preferred and a title exists. Later title-based checks, theme
                            // video lookup and the same-title merge all use this new value.
                            setGame.Title =
                                !preferMameMetadata || string.IsNullOrEmpty(setGame.Title)
                                    ? item.Title
                                    : setGame.Title;
                            setGame.Notes = item.Overview;
                            setGame.WikipediaId = item.WikipediaId;
                            setGame.WikipediaUrl = item.WikipediaUrl;
                            setGame.ReleaseType = item.ReleaseType?.Trim() ?? string.Empty;
                            // Players parses to MaxPlayers only when the trimmed text is a plain
                            // integer. For example, " 4 " gives 4, while "1-4" or an empty value
                            // gives null.
                            setGame.MaxPlayers = !string.IsNullOrWhiteSpace(item.Players) &&
                                int.TryParse(item.Players.Trim(), out var playerCount)
                                ? playerCount
                                : (int?)null;
                            setGame.VideoUrl = item.VideoUrl;
                            setGame.PlayMode = string.IsNullOrEmpty(setGame.PlayMode)
                                ? item.GetPlayModeString()
                                : setGame.PlayMode;
                            setGame.Region =
                                string.IsNullOrEmpty(setGame.Region)
                                    ? item.Region
                                    : setGame.Region;

                            // Alternate Titles
                            if (item.AlternateTitles?.Count > 0)
                            {
                                #region Handling Alternate Titles

                                // The file-derived title and region are what the alternate-name
                                // selection compares against. Both are empty when the game has no
                                // launch path.
                                var targetPlatform = Root.DataManager.Platforms.TryGetValue(platform, out var value) ? value : null;
                                var expectedAltTitle = !string.IsNullOrWhiteSpace(setGame.ApplicationPath) ? NamingHelper.GetTitleFromFileName(setGame.ApplicationPath, null, targetPlatform?.ScrapeAs ?? setGame.Platform) : string.Empty;
                                var expectedRegion =
                                    !string.IsNullOrWhiteSpace(setGame.ApplicationPath)
                                        ? NamingHelper.GetRegionFromFileName(setGame.ApplicationPath) ??
                                          string.Empty
                                        : string.Empty;
                                // Every LocalDb alternate title is copied, trimmed, into a working
                                // list that is merged into the game's names at the end.
                                var altNameChanges = new List<AlternateName>();
                                foreach (var alt in item.AlternateTitles)
                                {
                                    var newAlt = new AlternateName(setGame.Id, alt.Title.Trim(), alt.Region.Trim());
                                    altNameChanges.Add(newAlt);
                                }

                                // An alternate title that exactly matches the file-derived title
                                // (case-sensitive Equals) becomes the game's title. It is removed
                                // from the list, the LocalDb main title is added as a region-less
                                // alternate in its place, and the region is taken from the chosen
                                // alternate only if the game has none.
                                AlternateName topAltName =
                                    !string.IsNullOrWhiteSpace(expectedAltTitle)
                                        ? altNameChanges.FirstOrDefault(a => a.Name.Equals(expectedAltTitle))
                                        : null;
                                if (topAltName != null)
                                {
                                    altNameChanges.Remove(topAltName);
                                    altNameChanges.Add(new AlternateName(setGame.Id,
                                        item.Title?.Trim() ?? string.Empty, string.Empty));
                                    setGame.Region = string.IsNullOrWhiteSpace(setGame.Region)
                                        ? topAltName.Region ?? string.Empty
                                        : setGame.Region;
                                    setGame.Title = topAltName.Name;
                                }

                                // No direct use of file name for Game name but there is an /xx/ region in the filename that matches an /xx/ alternate name region
                                if (topAltName == null &&
                                    !expectedRegion.Equals("North America", StringComparison.OrdinalIgnoreCase) &&
                                    !expectedRegion.Equals("United States", StringComparison.OrdinalIgnoreCase))
                                {
                                    // When no title matched, an alternate whose region equals the
                                    // file's region is used in the same way. This step is skipped
                                    // when the file region is North America or United States, so
                                    // those regions keep the LocalDb main title.
                                    topAltName = !string.IsNullOrWhiteSpace(expectedRegion)
                                        ? altNameChanges.FirstOrDefault(a =>
                                            a.Region == expectedRegion)
                                        : null;
                                    if (topAltName != null)
                                    {
                                        altNameChanges.Remove(topAltName);
                                        altNameChanges.Add(new AlternateName(setGame.Id,
                                            item.Title?.Trim() ?? string.Empty, string.Empty));
                                        setGame.Region = string.IsNullOrWhiteSpace(setGame.Region)
                                            ? topAltName.Region ?? string.Empty
                                            : setGame.Region;
                                        setGame.Title = topAltName.Name;
                                    }
                                }

                                // No name in alt titles matches the file name. So if we have a non-us /xx/ region, we unfortunately have to use the possibly-official English name
                                if (topAltName == null && !setGame.Title.Equals(setGame.FileNameTitle))
                                {
                                    // As a last resort, when the title differs from FileNameTitle,
                                    // the configured regions are walked in order until North
                                    // America or United States is reached. For example, with
                                    // regions Europe, North America, Japan, only Europe is tried.
                                    // The first region with an alternate supplies the title.
                                    AlternateName match;
                                    foreach (var region in Root.DataManager.Settings.Regions)
                                    {
                                        if (region is "North America" or "United States")
                                        {
                                            break;
                                        }

                                        match = altNameChanges.FirstOrDefault(a => a.Region == region);
                                        if (match != null)
                                        {
                                            altNameChanges.Remove(match);
                                            altNameChanges.Add(new AlternateName(setGame.Id,
                                                item.Title?.Trim() ?? string.Empty, string.Empty));
                                            setGame.Region =
                                                string.IsNullOrWhiteSpace(setGame.Region)
                                                    ? match.Region ?? string.Empty
                                                    : setGame.Region;
                                            setGame.Title = match.Name.Trim();
                                            break;
                                        }
                                    }
                                }

                                // The working alternates are merged into the game's alternate
                                // names. A name and region pair already present, ignoring case, is
                                // not added again. An existing entry that has no region gains the
                                // incoming region.
                                foreach (var appendChange in altNameChanges)
                                {
                                    var existingAlternateName = setGame.AlternateNames.FirstOrDefault(lived =>
                                        lived.Name.Equals(appendChange.Name,
                                            StringComparison.OrdinalIgnoreCase) &&
                                        string.Equals(appendChange.Region, lived.Region,
                                            StringComparison.OrdinalIgnoreCase));
                                    if (existingAlternateName == null)
                                    {
                                        setGame.AlternateNames.Add(appendChange);
                                    }
                                    else if (string.IsNullOrWhiteSpace(existingAlternateName.Region) &&
                                             !string.IsNullOrWhiteSpace(appendChange.Region))
                                    {
                                        existingAlternateName.Region = appendChange.Region;
                                    }
                                }

                                #endregion
                            }

                            // Setting this flag suppresses every later block that collects store
                            // images, because LocalDb-based media is queued right here instead.
                            gameFoundInLocalDb = true;
                            try
                            {
                                // A theme video URL is requested only when a list and a pass were
                                // both supplied. The first argument is Root.Graphing.Id as a
                                // string when AssetTransformerProxy returns true, and null
                                // otherwise.
                                var downloadThemeVideoUrl = themeVideosList == null ||
                                    string.IsNullOrEmpty(themeVideosPass)
                                    ? null
                                    : LocalDb.GetGameThemeVideoUrl(
                                        global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy()
                                        ? Root.Graphing.Id.ToString()
                                        : null,
                                        setGame.Platform, setGame.Title, themeVideosList, themeVideosPass);
                                // The LocalDb item and the store objects are queued together,
                                // along with the task's image types, duplicate removal, manual
                                // search and media limit.
                                BulkImageDownloader.Queue(item, setGame, false,
                                    steamImportOperation?.Id.ToString(),
                                    task.ImageTypesToDownload, downloadThemeVideoUrl, epicGame,
                                    eaImportOperation?.Game,
                                    amazonImportOperation?.Game,
                                    task.RemoveRoughDuplicates, task.FindManual, task.MediaLimit);
                            }
                            catch (Exception ex)
                            {
                                // Download queuing errors are reported only for ROM tasks (with
                                // the file path) and for DOS, Steam or Windows tasks (with the
                                // name). Other task types get no message.
                                if (romImportTask != null)
                                {
                                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                                        string.Format(CultureInfo.CurrentCulture,
                                            Strings.ErrorCouldNotDownloadImagesForRomFile,
                                            operation.FilePath, ex.Message));
                                }

                                if (dosImportTask != null ||
                                    steamImportTask != null ||
                                    windowsImportTask != null)
                                {
                                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                                        string.Format(CultureInfo.CurrentCulture,
                                            Strings.ErrorCouldNotDownloadImages,
                                            operation.Name, ex.Message));
                                }
                            }
                        }
                    }

                    // Controller support comes from MAME data keyed by the launch file name
                    // without its extension, or from LocalDb by platform and title. Non-MAME
                    // imports also add records from a platform whose ScrapeAs equals the valid
                    // platform name.
                    var gameControllerSupport = romImportTask?.UseMameData == true ?  LocalDb.GetMameControllerSupport(Path.GetFileNameWithoutExtension(setGame.ApplicationPath)) : LocalDb.GetGameControllerSupport(setGame.Platform, setGame.Title);
                    if (romImportTask?.UseMameData != true)
                    {
                        var scraperPlatform = Root.DataManager.Platforms.Values.FirstOrDefault((p) => p.ScrapeAs == validPlatformName)?.ScrapeAs;
                        if (!string.IsNullOrWhiteSpace(scraperPlatform))
                        {
                            gameControllerSupport.AddRange(LocalDb.GetGameControllerSupport(scraperPlatform, setGame.Title));
                        }
                    }

                    foreach (var ctrlRecord in gameControllerSupport)
                    {
                        // Controllers are matched by name. A missing one is created with a fresh
                        // Guid id and added to the shared GameControllers collection, so later
                        // imports reuse it.
                        var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(c => c.Name == ctrlRecord.Controller);
                        if (controller == null)
                        {
                            controller = new GameController
                            {
                                AssociatedPlatforms = string.Empty,
                                Category = ctrlRecord.Category,
                                Id = Guid.NewGuid().ToString(),
                                Name = ctrlRecord.Controller
                            };
                            Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                        }

                        // A controller is linked to the game at most once. SupportLevel is the
                        // Required index only when the record's Required is true, and null
                        // otherwise.
                        if (!setGame.Controllers.Any(c => c.ControllerId == controller.Id))
                        {
                            setGame.Controllers.Add(new GameControllerSupport
                            {
                                ControllerId = controller.Id,
                                GameId = setGame.Id,
                                SupportLevel = ctrlRecord.Required == true
                                    ? SupportLevel.Required.Index
                                    : null,
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorCouldNotSearchLocalDbForRomFile, operation.FilePath, ex.Message));
                }
            }

            // Store images are collected here, keyed by URL with the image type as the value. The
            // URL key lets one picture be queued only once.
            var imageDownloads = new Dictionary<string, string>();
            // When the game yields a Steam app id, Steam store data is fetched. Each field fills
            // only an empty value unless PrioritizeSteamMetadata is set on a Steam task.
            if (setGame.HasSteamAppId(out var steamAppId, true))
            {
                // Query Steam directly
                var steam = SteamGame.GetBySteamId(steamAppId);
                if (steam != null && steam.Success)
                {
                    if (steam.Data?.Developers?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Developer) ||
                            steamImportTask?.PrioritizeSteamMetadata == true)
                        {
                            // Developers and publishers are joined with "; ". For example, two
                            // developers A and B become "A; B".
                            setGame.Developer = string.Join("; ", steam.Data.Developers);
                        }
                    }

                    if (steam.Data?.Publishers?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Publisher) ||
                            steamImportTask?.PrioritizeSteamMetadata == true)
                        {
                            setGame.Publisher = string.Join("; ", steam.Data.Publishers);
                        }
                    }

                    if (steam.Data?.Genres?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.GenresString) ||
                            steamImportTask?.PrioritizeSteamMetadata == true)
                        {
                            // The "Early Access" entry is dropped from the genres, which are
                            // joined with ";" without a space. That entry decides ReleaseType
                            // instead.
                            setGame.GenresString = string.Join(";", steam.Data.Genres
                                .Where(g => g.Description != "Early Access").Select(g => g.Description));
                        }
                    }

                    if (string.IsNullOrWhiteSpace(setGame.ReleaseType) ||
                        steamImportTask?.PrioritizeSteamMetadata == true)
                    {
                        // ReleaseType is "Early Access" when that genre is present and "Released"
                        // otherwise, so any Steam game whose type is empty, or whose task has
                        // PrioritizeSteamMetadata, gets one of the two.
                        setGame.ReleaseType =
                            (steam.Data?.Genres?.Any(g => g.Description == "Early Access") == true)
                            ? "Early Access"
                            : "Released";
                    }

                    if (!string.IsNullOrWhiteSpace(steam.Data?.ShortDescription))
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Notes) || steamImportTask?.PrioritizeSteamMetadata == true)
                        {
                            // HTML is stripped from the short description before it is stored as
                            // notes.
                            setGame.Notes = steam.Data.ShortDescription.StripHTML();
                        }
                    }

                    // The release date string is parsed with the current culture, and replaces an
                    // existing date only when Steam metadata is prioritized.
                    if (!string.IsNullOrWhiteSpace(steam.Data.Release_date.Date) && DateTime.TryParse(steam.Data.Release_date.Date, out var releaseDateValue))
                    {
                        if (!setGame.ReleaseDate.HasValue || steamImportTask?.PrioritizeSteamMetadata == true)
                        {
                            setGame.ReleaseDate = releaseDateValue;
                        }
                    }

                    if (steam.Data?.Categories?.Length > 0)
                    {
                        // The category descriptions are matched as exact strings. "Full controller
                        // support" links the shared Steam Controller with full support. Otherwise,
                        // "Partial Controller Support" links it with partial support.
                        if (steam.Data.Categories.Any(c => c.Description == "Full controller support"))
                        {
                            // The Steam Controller is looked up as a gamepad with no associated
                            // platforms. It is created and added to the shared collection if
                            // missing, so every import links to the same controller id.
                            var controller = Root.DataManager.GameControllers.Values.FirstOrDefault((c) => c.Category == GameControllerCategories.Gamepad &&
                                c.AssociatedPlatforms == string.Empty && c.Name == "Steam Controller");
                            if (controller == null)
                            {
                                controller = new GameController
                                {
                                    AssociatedPlatforms = string.Empty,
                                    Category = GameControllerCategories.Gamepad,
                                    Id = Guid.NewGuid().ToString(),
                                    Name = "Steam Controller"
                                };
                                Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                            }

                            if (setGame.Controllers.All(gcs => gcs.ControllerId != controller.Id))
                            {
                                setGame.Controllers.Add(new GameControllerSupport()
                                {
                                    ControllerId = controller.Id,
                                    GameId = setGame.Id,
                                    SupportLevel = SupportLevel.FullSupport.Index
                                });
                            }
                        }
                        else
                        {
                            if (steam.Data.Categories.Any(c => c.Description == "Partial Controller Support"))
                            {
                                var controller = Root.DataManager.GameControllers.Values.FirstOrDefault((c) => c.Category == GameControllerCategories.Gamepad &&
                                    c.AssociatedPlatforms == string.Empty && c.Name == "Steam Controller");
                                if (controller == null)
                                {
                                    controller = new GameController
                                    {
                                        AssociatedPlatforms = string.Empty,
                                        Category = GameControllerCategories.Gamepad,
                                        Id = Guid.NewGuid().ToString(),
                                        Name = "Steam Controller"
                                    };
                                    Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                                }

                                // The partial-support link is added only when the game is not
                                // already linked to this controller.
                                if (setGame.Controllers.All(gcs => gcs.ControllerId != controller.Id))
                                {
                                    setGame.Controllers.Add(new GameControllerSupport()
                                    {
                                        ControllerId = controller.Id,
                                        GameId = setGame.Id,
                                        SupportLevel = SupportLevel.PartialSupport.Index
                                    });
                                }
                            }
                        }
                    }

                    // Steam images are collected only when LocalDb found no match. Each type is
                    // included only if it is listed in ImageTypesToDownload.
                    if (!gameFoundInLocalDb)
                    {
                        if (task.ImageTypesToDownload.Contains("Steam Screenshot") &&
                            steam.Data?.Screenshots?.Any() == true)
                        {
                            foreach (
                                var steamAsset in steam.Data.Screenshots.Where(
                                             ss => !string.IsNullOrWhiteSpace(ss.Path_full))
                                         .Select(ss => ss.Path_full))
                            {
                                // The "?t" query suffix is cut off before the URL is used as the
                                // key, so header.jpg?t=123 becomes header.jpg. Setting through the
                                // indexer lets a repeated URL overwrite the earlier entry instead
                                // of adding a second one.
                                imageDownloads[steamAsset.Contains("?t")
                                        ? steamAsset.Substring(0,
                                            steamAsset.IndexOf("?t", StringComparison.Ordinal))
                                        : steamAsset] =
                                    "Steam Screenshot";
                            }
                        }

                        if (task.ImageTypesToDownload.Contains("Steam Banner") &&
                            !string.IsNullOrWhiteSpace(steam?.Data?.Header_image))
                        {
                            imageDownloads[
                                steam.Data.Header_image.Contains("?t")
                                    ? steam.Data.Header_image.Substring(0,
                                        steam.Data.Header_image.IndexOf("?t", StringComparison.Ordinal))
                                    : steam.Data.Header_image] =
                                "Steam Banner";
                        }

                        string steamPosterUrl = null;
                        // The poster and clear logo URLs come from SteamGame helpers that set the
                        // URL through a ref parameter. The clear logo is stored under the generic
                        // "Clear Logo" type.
                        if (task.ImageTypesToDownload.Contains("Steam Poster") && SteamGame.HasPosterImage(steamAppId, ref steamPosterUrl))
                        {
                            imageDownloads[
                                steamPosterUrl.Contains("?t")
                                    ? steamPosterUrl.Substring(0,
                                        steamPosterUrl.IndexOf("?t", StringComparison.Ordinal))
                                    : steamPosterUrl] =
                                "Steam Poster";
                        }

                        string steamClearLogoUrl = null;
                        if (task.ImageTypesToDownload.Contains(Strings.LabelSteamClearLogo) &&
                            SteamGame.HasClearLogoImage(steamAppId, ref steamClearLogoUrl))
                        {
                            imageDownloads[
                                steamClearLogoUrl.Contains("?t")
                                    ? steamClearLogoUrl.Substring(0,
                                        steamClearLogoUrl.IndexOf("?t", StringComparison.Ordinal))
                                    : steamClearLogoUrl] =
                                "Clear Logo";
                        }
                    }
                }
            }

            if (!gameFoundInLocalDb)
            {
                // Uplay images are taken from the library entry for the game id when LocalDb did
                // not match. The Uplay logo is gated on the same clear-logo option string as
                // Steam.
                if (!string.IsNullOrWhiteSpace(uplayImportOperation?.UplayGameId) &&
                    uplayImportTask?.GamesLibrary != null)
                {
                    var uplayGame = uplayImportTask.GamesLibrary.ContainsKey(uplayImportOperation.UplayGameId)
                        ? uplayImportTask.GamesLibrary[uplayImportOperation.UplayGameId]
                        : null;
                    if (uplayGame != null)
                    {
                        if (task.ImageTypesToDownload.Contains("Uplay Background") &&
                            !string.IsNullOrWhiteSpace(uplayGame.BackgroundImageUrl))
                        {
                            imageDownloads.Add(uplayGame.BackgroundImageUrl, "Uplay Background");
                        }

                        if (task.ImageTypesToDownload.Contains("Uplay Thumbnail") &&
                            !string.IsNullOrWhiteSpace(uplayGame.ThumbnailImageUrl))
                        {
                            imageDownloads.Add(uplayGame.ThumbnailImageUrl, "Uplay Thumbnail");
                        }

                        if (task.ImageTypesToDownload.Contains(Strings.LabelSteamClearLogo) &&
                            !string.IsNullOrWhiteSpace(uplayGame.LogoImageUrl))
                        {
                            imageDownloads.Add(uplayGame.LogoImageUrl, "Clear Logo");
                        }
                    }
                }
            }

            // GOG images go into their own dictionary and are queued separately from the other
            // stores.
            var gogImageDownloads = new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(gogImportOperation?.GogAppID))
            {
                // The GOG catalog entry for the app id supplies metadata. Each field fills only an
                // empty value unless PrioritizeGogMetadata is set. Tags become the genres, joined
                // with "; ".
                var info = GogGame.FromGameId(gogImportOperation.GogAppID);
                if (info != null)
                {
                    if (!string.IsNullOrWhiteSpace(info.Description))
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Notes) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.Notes = info.Description.StripHTML();
                        }
                    }

                    if (info.ReleaseDate != null)
                    {
                        if (setGame.ReleaseDate == null || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.ReleaseDate = info.ReleaseDate;
                        }
                    }

                    if (info.Publishers?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Publisher) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.Publisher = string.Join("; ", info.Publishers);
                        }
                    }

                    if (info.Developers?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Developer) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.Developer = string.Join("; ", info.Developers);
                        }
                    }

                    if (info.Tags?.Length > 0)
                    {
                        if (string.IsNullOrWhiteSpace(setGame.GenresString) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.GenresString = string.Join("; ", info.Tags);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(info.Rating))
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Rating) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.Rating = info.Rating;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(info.Series))
                    {
                        if (string.IsNullOrWhiteSpace(setGame.Series) || gogImportTask?.PrioritizeGogMetadata == true)
                        {
                            setGame.Series = info.Series;
                        }
                    }

                    // GOG controller support links a shared "Generic Controller" gamepad, created
                    // if missing. No support level is set on the link.
                    if (info.HasControllerSupport)
                    {
                        var controller = Root.DataManager.GameControllers.Values.FirstOrDefault((c) => c.Category == GameControllerCategories.Gamepad &&
                            c.AssociatedPlatforms == string.Empty && c.Name == "Generic Controller");
                        if (controller == null)
                        {
                            controller = new GameController
                            {
                                AssociatedPlatforms = string.Empty,
                                Category = GameControllerCategories.Gamepad,
                                Id = Guid.NewGuid().ToString(),
                                Name = "Generic Controller"
                            };
                            Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                        }

                        if (setGame.Controllers.All(gcs => gcs.ControllerId != controller.Id))
                        {
                            setGame.Controllers.Add(new GameControllerSupport()
                            {
                                ControllerId = controller.Id,
                                GameId = setGame.Id
                            });
                        }
                    }

                    // GOG box art and screenshots are collected only without a LocalDb match, and
                    // blank URLs are skipped.
                    if (!gameFoundInLocalDb)
                    {
                        if (task.ImageTypesToDownload.Contains("GOG Poster"))
                        {
                            if (info?.BoxArtImages?.Length > 0)
                            {
                                foreach (var envArtUrl in info.BoxArtImages)
                                {
                                    if (!string.IsNullOrWhiteSpace(envArtUrl))
                                    {
                                        gogImageDownloads.Add(envArtUrl, "GOG Poster");
                                    }
                                }
                            }
                        }

                        if (task.ImageTypesToDownload.Contains("GOG Screenshot"))
                        {
                            if (info?.ScreenShots?.Length > 0)
                            {
                                foreach (var gameScreenUrl in info.ScreenShots)
                                {
                                    if (!string.IsNullOrWhiteSpace(gameScreenUrl))
                                    {
                                        gogImageDownloads.Add(gameScreenUrl, "GOG Screenshot");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Epic metadata comes from the library entry resolved at the start. The description
            // and developer fill empty fields, or replace them when PrioritizeEpicMetadata is set.
            var epicPosterDownloads = new Dictionary<string, string>();
            if (epicGame != null)
            {
                // Utilize the existing EpicGame fetched data for metadata
                if (!string.IsNullOrWhiteSpace(epicGame.Description))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Notes) || epicGamesImportTask?.PrioritizeEpicMetadata == true)
                    {
                        setGame.Notes = epicGame.Description;
                    }
                }

                if (!string.IsNullOrWhiteSpace(epicGame.Developer))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Developer) || epicGamesImportTask?.PrioritizeEpicMetadata == true)
                    {
                        setGame.Developer = epicGame.Developer;
                    }
                }

                if (!gameFoundInLocalDb)
                {
                    if (epicGame.Images?.Length > 0)
                    {
                        // Each Epic image is classified by its Type. The ContainsKey guards keep
                        // one URL from being added twice to imageDownloads.
                        foreach (var image in epicGame.Images)
                        {
                            if (image.Type == "screenshot")
                            {
                                if (task.ImageTypesToDownload.Contains("Epic Games Screenshot") &&
                                    !imageDownloads.ContainsKey(image.Url))
                                {
                                    imageDownloads.Add(image.Url, "Epic Games Screenshot");
                                }
                            }
                            else if (image.Type == "DieselGameBox")
                            {
                                if (task.ImageTypesToDownload.Contains("Epic Games Background")
                                    && !imageDownloads.ContainsKey(image.Url))
                                {
                                    imageDownloads.Add(image.Url, "Epic Games Background");
                                }
                            }
                            else if (image.Type == "DieselGameBoxLogo")
                            {
                                if (task.ImageTypesToDownload.Contains(Strings.LabelEpicGamesClearLogo)
                                    && !imageDownloads.ContainsKey(image.Url))
                                {
                                    imageDownloads.Add(image.Url, "Clear Logo");
                                }
                            }
                        }

                        // Every image whose type starts with "DieselGameBox", which includes
                        // DieselGameBoxLogo, also goes to the separate poster dictionary. So the
                        // same URL can be queued both as a background and as a poster.
                        if (task.ImageTypesToDownload.Contains("Epic Games Poster"))
                        {
                            foreach (var image in epicGame.Images.Where(ed => ed.Type.StartsWith("DieselGameBox")))
                            {
                                if (!epicPosterDownloads.ContainsKey(image.Url))
                                {
                                    epicPosterDownloads.Add(image.Url, "Epic Games Poster");
                                }
                            }
                        }
                    }
                }
            }

            // EA metadata fills empty fields, or replaces them when PrioritizeOriginMetadata is
            // set. Play time keeps the larger value and last played keeps the later date. For
            // example, 50 against 80 gives 80.
            if (eaImportOperation?.Game != null && eaImportTask != null)
            {
                if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.Description))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Notes) || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.Notes = eaImportOperation.Game.Description;
                    }
                }

                if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.Developer))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Developer) || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.Developer = eaImportOperation.Game.Developer;
                    }
                }

                if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.Rating))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Rating) || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.Rating = eaImportOperation.Game.Rating;
                    }
                }

                if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.Genres))
                {
                    if (string.IsNullOrWhiteSpace(setGame.GenresString) || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.GenresString = eaImportOperation.Game.Genres;
                    }
                }

                if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.Publisher))
                {
                    if (string.IsNullOrWhiteSpace(setGame.Publisher) || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.Publisher = eaImportOperation.Game.Publisher;
                    }
                }

                if (eaImportOperation.Game.ReleaseDate != null)
                {
                    if (setGame.ReleaseDate == null || eaImportTask.PrioritizeOriginMetadata)
                    {
                        setGame.ReleaseDate = eaImportOperation.Game.ReleaseDate;
                    }
                }

                if (setGame.PlayTime < eaImportOperation.Game.PlayTime)
                {
                    setGame.PlayTime = (int)eaImportOperation.Game.PlayTime;
                }

                if (eaImportOperation.Game.LastPlayed != null)
                {
                    if (setGame.LastPlayedDate == null || setGame.LastPlayedDate < eaImportOperation.Game.LastPlayed)
                    {
                        setGame.LastPlayedDate = eaImportOperation.Game.LastPlayed;
                    }
                }

                // EA's poster, background, logo, screenshots and manual URLs are collected only
                // without a LocalDb match. The manual is included only when the task searches for
                // manuals.
                if (!gameFoundInLocalDb)
                {
                    // No LB Db entry. Origin gives us a list of url screenshots
                    if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.PosterUrl) && task.ImageTypesToDownload.Contains("Origin Poster"))
                    {
                        imageDownloads.Add(eaImportOperation.Game.PosterUrl, "Origin Poster");
                    }

                    if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.BackgroundUrl) && task.ImageTypesToDownload.Contains("Origin Background"))
                    {
                        imageDownloads.Add(eaImportOperation.Game.BackgroundUrl, "Origin Background");
                    }

                    if (!string.IsNullOrWhiteSpace(eaImportOperation.Game.ClearLogoUrl) && task.ImageTypesToDownload.Contains(Strings.LabelOriginClearLogo))
                    {
                        imageDownloads.Add(eaImportOperation.Game.ClearLogoUrl, "Clear Logo");
                    }

                    if (eaImportOperation.Game.ScreenshotUrls?.Count > 0 && task.ImageTypesToDownload.Contains("Origin Screenshot"))
                    {
                        foreach (var ss in eaImportOperation.Game.ScreenshotUrls)
                        {
                            imageDownloads.Add(ss, "Origin Screenshot");
                        }
                    }

                    if (task.FindManual && !string.IsNullOrWhiteSpace(eaImportOperation.Game.ManualUrl))
                    {
                        imageDownloads.Add(eaImportOperation.Game.ManualUrl, "Manual");
                    }
                }
            }

            // Amazon backgrounds, screenshots and poster are collected only when LocalDb did not
            // match and the matching image types are enabled.
            if (amazonImportOperation?.Game != null && amazonImportTask != null && !gameFoundInLocalDb)
            {
                if (amazonImportOperation.Game.Backgrounds?.Count > 0 && task.ImageTypesToDownload.Contains("Amazon Background"))
                {
                    foreach (var bg in amazonImportOperation.Game.Backgrounds)
                    {
                        imageDownloads.Add(bg, "Amazon Background");
                    }
                }

                if (amazonImportOperation.Game.Screenshots?.Count > 0 && task.ImageTypesToDownload.Contains("Amazon Screenshot"))
                {
                    foreach (var ss in amazonImportOperation.Game.Screenshots)
                    {
                        imageDownloads.Add(ss, "Amazon Screenshot");
                    }
                }

                if (!string.IsNullOrWhiteSpace(amazonImportOperation.Game.PosterUrl) && task.ImageTypesToDownload.Contains("Amazon Poster"))
                {
                    imageDownloads.Add(amazonImportOperation.Game.PosterUrl, "Amazon Poster");
                }
            }

            // Queue both lists
            BulkImageDownloader.Queue(setGame, imageDownloads, string.Empty, string.Empty, null, task.RemoveRoughDuplicates, task.MediaLimit);
            // The GOG dictionary is queued with the same settings as the shared store dictionary,
            // so the two are queued one after the other.
            BulkImageDownloader.Queue(setGame, gogImageDownloads, string.Empty, string.Empty, null, task.RemoveRoughDuplicates, task.MediaLimit);

            // Now resume usual import logic.
            var verticalArtUrl = epicGame != null && epicGame.Images.Any(gi => gi.Type == "VerticalArt")
                ? epicGame.Images.First(gi => gi.Type == "VerticalArt").Url : string.Empty;
            // Epic posters are queued with the fixed values 342, 482 and true, plus the URL of the
            // first VerticalArt image, or an empty string when there is none.
            BulkImageDownloader.Queue(setGame, epicPosterDownloads, 342, 482, true, verticalArtUrl, task.RemoveRoughDuplicates, task.MediaLimit);

            // The same-title check runs again here, after LocalDb, MAME and alternate-name
            // processing may have changed the title. A match folds this import into the existing
            // game as an extra launch entry and returns null. Windows imports and imports that
            // allow duplicates skip this merge.
            GameBase existingGameBase = null;
            GameBase existingLbDbGameBase = null;
            if (!task.Duplicates &&
                     windowsImportTask == null && Root.DataManager.ContainsGameTitleAndPlatform(setGame.Title, platform, ref existingGameBase))
            {
                // Each store branch follows one pattern. If the existing game has no additional
                // applications, it first gets one built from its own fields at position 0. Then a
                // store-labeled entry built from setGame is appended at the current count.
                if (amazonImportOperation != null && amazonImportTask != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.IndicatorAmazonGames);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = amazonImportOperation.Game.IsInstalled;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    // The store's AdditionalAppsCreated counter is incremented only when TryAdd
                    // reports that the entry was actually added.
                    if (existingGameBase.AdditionalApplications.TryAdd(app))
                    {
                        amazonImportTask.AdditionalAppsCreated++;
                    }
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                // The Steam merge also copies play time, last played and the achievements flag,
                // and it sets HasSteamAchievements on the existing game. This branch does not
                // increment a counter.
                if (steamImportOperation != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                         setGame.Region, Strings.ValueSteam);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = Steam.AppIsInstalled(steamImportOperation.Id.ToString());
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    app.PlayTime = steamImportOperation.PlayTime;
                    app.LastPlayed = steamImportOperation.LastPlayed;
                    existingGameBase.HasSteamAchievements = steamImportOperation.HasAchievements;
                    existingGameBase.AdditionalApplications.TryAdd(app);
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (epicGamesImportOperation != null && epicGamesImportTask != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueEpicGames);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingGameBase.AdditionalApplications.TryAdd(app))
                    {
                        epicGamesImportTask.AdditionalAppsCreated++;
                    }
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                // The EA merge entry also carries the Origin app id and install path, so it can be
                // identified later like a top-level EA game.
                if (eaImportOperation != null && eaImportTask != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueEa);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.OriginAppId = setGame.OriginAppId;
                    app.OriginInstallPath = setGame.OriginInstallPath;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingGameBase.AdditionalApplications.TryAdd(app))
                    {
                        eaImportTask.AdditionalAppsCreated++;
                    }
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (uplayImportOperation != null && uplayImportTask != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueUplayUbisoftConnect);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingGameBase.AdditionalApplications.TryAdd(app))
                    {
                        uplayImportTask.AdditionalAppsCreated++;
                    }
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (xboxImportOperation != null && xboxImportTask != null)
                {
                    if (existingGameBase.AdditionalApplications.Count == 0)
                    {
                        existingGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingGameBase.Id, existingGameBase as Game, 0, existingGameBase.Region, existingGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingGameBase.Id, setGame, existingGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.IndicatorXboxMsStore);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = xboxImportOperation.IsInstalled;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingGameBase.AdditionalApplications.TryAdd(app))
                    {
                        xboxImportTask.AdditionalAppsCreated++;
                    }
                    existingGameBase.DateModified = DateTime.Now;
                    return null;
                }

                // The GOG merge repeats the path-matching update used in the earlier GOG duplicate
                // check. Here the new entry is built from setGame rather than from the existing
                // game.
                if (gogImportTask != null)
                {
                    if (existingGameBase is Game game1)
                    {
                        var added = false;
                        if (game1.ApplicationPath == setGame.ApplicationPath)
                        {
                            game1.GogAppId = gogImportOperation.GogAppID;
                            game1.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            game1.HasGogAchievements = gogImportOperation.HasAchievements;

                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (game1.LastPlayedDate == null || game1.LastPlayedDate < gogImportOperation.LastPlayed)
                                {
                                    game1.LastPlayedDate = gogImportOperation.LastPlayed;
                                }
                            }

                            if (game1.PlayTime < gogImportOperation.PlayTime)
                            {
                                game1.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        foreach (AdditionalApplication app in game1.AdditionalApplications.Where(x => x.ApplicationPath == setGame.ApplicationPath))
                        {
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        if (!added) // The original gets a change for addition via the code above, if it gets added now it's a duplicate
                        {
                            if (game1.AdditionalApplications.Count == 0)
                            {
                                game1.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(game1.Id, game1, 0, game1.Region, game1.Version));
                            }

                            var app = AdditionalApplication.GetFromGame(game1.Id, setGame, game1.AdditionalApplications.Count,
                                setGame.Region, Strings.ValueGog);
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            app.ApplicationPath = setGame.ApplicationPath;
                            app.Status = setGame.Status;
                            app.UseDosBox = false;
                            app.UseEmulator = false;
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            if (game1.AdditionalApplications.TryAdd(app))
                            {
                                gogImportTask.AdditionalAppsCreated++;
                            }
                        }

                        if (setGame.AdditionalApplications?.Count > 0)
                        {
                            foreach (var app in setGame.AdditionalApplications)
                            {
                                if (game1.AdditionalApplications.All(application => application.ApplicationPath != app.ApplicationPath)) // Only add if it's missing
                                {
                                    game1.AdditionalApplications.Add(app);
                                    gogImportTask.AdditionalAppsCreated++;
                                }
                            }
                        }

                        game1.DateModified = DateTime.Now;
                        return null;
                    }
                }

                // Any other task type, such as ROM or DOS, whose title and platform already exist
                // returns null here without changing the existing game.
                return null;
            }
            else if (gameFoundInLocalDb &&
                     windowsImportTask == null && !task.Duplicates && Root.DataManager.ContainsGameTitleAndPlatform(dbItem.Title, platform, ref existingLbDbGameBase))
            {
                // This second merge is keyed on the LocalDb title rather than the final title. It
                // catches an existing game stored under the database name when this import kept a
                // different title, for example through the MAME preference or an alternate-name
                // swap.
                if (amazonImportOperation != null && amazonImportTask != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.IndicatorAmazonGames);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = amazonImportOperation.Game.IsInstalled;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingLbDbGameBase.AdditionalApplications.TryAdd(app))
                    {
                        amazonImportTask.AdditionalAppsCreated++;
                    }
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (steamImportOperation != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueSteam);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = Steam.AppIsInstalled(steamImportOperation.Id.ToString());
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    app.PlayTime = steamImportOperation.PlayTime;
                    app.LastPlayed = steamImportOperation.LastPlayed;
                    // As in the first Steam merge, achievements are set on the existing game, and
                    // the TryAdd result is not counted.
                    existingLbDbGameBase.HasSteamAchievements = steamImportOperation.HasAchievements;
                    existingLbDbGameBase.AdditionalApplications.TryAdd(app);
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (epicGamesImportOperation != null && epicGamesImportTask != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueEpicGames);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingLbDbGameBase.AdditionalApplications.TryAdd(app))
                    {
                        epicGamesImportTask.AdditionalAppsCreated++;
                    }
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (eaImportOperation != null && eaImportTask != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueEa);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.OriginAppId = setGame.OriginAppId;
                    app.OriginInstallPath = setGame.OriginInstallPath;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingLbDbGameBase.AdditionalApplications.TryAdd(app))
                    {
                        eaImportTask.AdditionalAppsCreated++;
                    }
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (uplayImportOperation != null && uplayImportTask != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.ValueUplayUbisoftConnect);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = setGame.Installed;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingLbDbGameBase.AdditionalApplications.TryAdd(app))
                    {
                        uplayImportTask.AdditionalAppsCreated++;
                    }
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                if (xboxImportOperation != null && xboxImportTask != null)
                {
                    if (existingLbDbGameBase.AdditionalApplications.Count == 0)
                    {
                        existingLbDbGameBase.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, existingLbDbGameBase as Game, 0, existingLbDbGameBase.Region, existingLbDbGameBase.Version));
                    }

                    var app = AdditionalApplication.GetFromGame(existingLbDbGameBase.Id, setGame, existingLbDbGameBase.AdditionalApplications.Count,
                        setGame.Region, Strings.IndicatorXboxMsStore);
                    app.ApplicationPath = setGame.ApplicationPath;
                    app.Installed = xboxImportOperation.IsInstalled;
                    app.Status = setGame.Status;
                    app.UseDosBox = false;
                    app.UseEmulator = false;
                    if (existingLbDbGameBase.AdditionalApplications.TryAdd(app))
                    {
                        xboxImportTask.AdditionalAppsCreated++;
                    }
                    existingLbDbGameBase.DateModified = DateTime.Now;
                    return null;
                }

                // The GOG version of the LocalDb-title merge follows the same steps as the title
                // merge above, applied to the game found by the LocalDb title.
                if (gogImportTask != null)
                {
                    if (existingLbDbGameBase is Game game1)
                    {
                        var added = false;
                        if (game1.ApplicationPath == setGame.ApplicationPath)
                        {
                            game1.GogAppId = gogImportOperation.GogAppID;
                            game1.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            game1.HasGogAchievements = gogImportOperation.HasAchievements;

                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (game1.LastPlayedDate == null || game1.LastPlayedDate < gogImportOperation.LastPlayed)
                                {
                                    game1.LastPlayedDate = gogImportOperation.LastPlayed;
                                }
                            }

                            if (game1.PlayTime < gogImportOperation.PlayTime)
                            {
                                game1.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        foreach (AdditionalApplication app in game1.AdditionalApplications.Where(x => x.ApplicationPath == setGame.ApplicationPath))
                        {
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            added = true;
                        }

                        if (!added) // The original gets a change for addition via the code above, if it gets added now it's a duplicate
                        {
                            if (game1.AdditionalApplications.Count == 0)
                            {
                                game1.AdditionalApplications.TryAdd(AdditionalApplication.GetFromGame(game1.Id, game1, 0, game1.Region, game1.Version));
                            }

                            var app = AdditionalApplication.GetFromGame(game1.Id, setGame, game1.AdditionalApplications.Count,
                                setGame.Region, Strings.ValueGog);
                            app.GogAppId = gogImportOperation.GogAppID;
                            app.Installed = !string.IsNullOrWhiteSpace(setGame.ApplicationPath);
                            app.ApplicationPath = setGame.ApplicationPath;
                            app.Status = setGame.Status;
                            app.UseDosBox = false;
                            app.UseEmulator = false;
                            if (gogImportOperation.LastPlayed != null)
                            {
                                if (app.LastPlayed == null || app.LastPlayed < gogImportOperation.LastPlayed)
                                {
                                    app.LastPlayed = gogImportOperation.LastPlayed;
                                }
                            }

                            if (app.PlayTime < gogImportOperation.PlayTime)
                            {
                                app.PlayTime = gogImportOperation.PlayTime;
                            }

                            if (game1.AdditionalApplications.TryAdd(app))
                            {
                                gogImportTask.AdditionalAppsCreated++;
                            }
                        }

                        if (setGame.AdditionalApplications?.Count > 0)
                        {
                            foreach (var app in setGame.AdditionalApplications)
                            {
                                if (game1.AdditionalApplications.All(application => application.ApplicationPath != app.ApplicationPath)) // Only add if it's missing
                                {
                                    game1.AdditionalApplications.Add(app);
                                    gogImportTask.AdditionalAppsCreated++;
                                }
                            }
                        }

                        game1.DateModified = DateTime.Now;
                        return null;
                    }
                }

                // Reaching this point means a same-named game exists, so null is returned whether
                // or not any branch above matched.
                return null;
            }

            // EmuMovies media is downloaded only for games that really are new, because every
            // merge and duplicate path returned earlier.
            if (emuMoviesDownloads.Count > 0)
            {
                DownloadEmuMovies(setGame, task, emuMoviesDownloads);
            }

            // When ROM files are being copied or moved, combined sets are expanded here, after
            // each file is moved. That way every launch path points at the target location rather
            // than the source.
            if (romImportTask != null && task.CopyMode != ImportCopyMode.None)
            {
                App.MainViewModel.WorkingViewModel.ReportProgress(task.CopyMode == ImportCopyMode.Copy
                    ? Strings.MessageCopyingFiles
                    : Strings.MessageMovingFiles);

                if (romImportTask?.UseMameData == true)
                {
                    if (romImportOperation?.CombinedRomFileNames != null && romImportOperation.CombinedRomFileNames.Count > 1)
                    {
                        var fileDescriptorResults = romImportOperation.CombinedRomFileNames.Select(GetCombinedMameFileResultForCopy)
                            .ToList();
                        fileDescriptorResults = RomFile.PrioritizeMameFiles(fileDescriptorResults, Root.DataManager.Settings.Regions);
                        var priorityNumber = 1;

                        foreach (var fileDescriptorResult in fileDescriptorResults)
                        {
                            // Each file is moved or copied before its additional application is
                            // built, and the returned target path becomes the entry's launch path.
                            var fileTargetPath = MoveOrCopyRomFile(romImportTask, setGame, fileDescriptorResult.FilePath, platform);
                            var additionalApp = new AdditionalApplication(setGame.Id);

                            additionalApp.ApplicationPath = FileHelper.GetRelativePath(fileTargetPath);
                            if (!string.IsNullOrEmpty(romImportOperation.EmulatorId))
                            {
                                additionalApp.UseEmulator = true;
                                additionalApp.EmulatorId = romImportOperation.EmulatorId;
                            }

                            additionalApp.Version = fileDescriptorResult.Version;
                            additionalApp.Region = fileDescriptorResult.Region;
                            additionalApp.Name = string.Format(CultureInfo.CurrentCulture, Strings.LabelPlayVersion,
                                string.IsNullOrWhiteSpace(fileDescriptorResult.Version)
                                    ? fileDescriptorResult.FilePath
                                    : fileDescriptorResult.Version);
                            additionalApp.Priority = priorityNumber;
                            additionalApp.Publisher = fileDescriptorResult.Publisher;
                            additionalApp.Developer = fileDescriptorResult.Developer;
                            additionalApp.Status = fileDescriptorResult.Status;

                            if (!string.IsNullOrEmpty(fileDescriptorResult.Year) && int.TryParse(fileDescriptorResult.Year, out var year) && year > 1000)
                            {
                                additionalApp.ReleaseDate = new DateTime(year, 1, 1);
                            }

                            priorityNumber++;

                            setGame.AdditionalApplications.Add(additionalApp);

                            if (fileDescriptorResult == fileDescriptorResults[0])
                            {
                                setGame.ApplicationPath = FileHelper.GetRelativePath(fileTargetPath);
                                setGame.Region = fileDescriptorResult.Region;
                                setGame.Version = fileDescriptorResult.Version;
                                setGame.CloneOf = fileDescriptorResult.CloneOf;
                                setGame.Title = fileDescriptorResult.Name?.Replace(" - ", ": ");
                                setGame.Publisher = fileDescriptorResult.Publisher;
                                setGame.Developer = fileDescriptorResult.Developer;
                                setGame.Series = fileDescriptorResult.Series;
                                setGame.PlayMode = fileDescriptorResult.PlayMode;
                                setGame.Status = fileDescriptorResult.Status;
                                setGame.GenresString = fileDescriptorResult.Genre;
                                setGame.Source = fileDescriptorResult.Source;
                            }
                        }
                    }
                    else
                    {
                        // A single MAME file is moved or copied, and the game's launch path is set
                        // to the target.
                        var fileTargetPath =
                            MoveOrCopyRomFile(romImportTask, setGame, operation.FilePath,
                                platform);
                        setGame.ApplicationPath = FileHelper.GetRelativePath(fileTargetPath);
                    }
                }
                else if (romImportOperation?.CombinedRomFileNames != null &&
                    romImportOperation.CombinedRomFileNames.Count > 1)
                {
                    var fileDescriptorResults = romImportOperation.CombinedRomFileNames.Select(CreateCombinedRomFileForCopy)
                        .ToList();
                    fileDescriptorResults = RomFile.PrioritizeFiles(fileDescriptorResults, Root.DataManager.Settings.Regions);
                    var priorityNumber = 1;

                    foreach (var fileDescriptorResult in fileDescriptorResults)
                    {
                        var fileTargetPath = MoveOrCopyRomFile(romImportTask, setGame,
                            fileDescriptorResult.FileName, platform);

                        var additionalApp = new AdditionalApplication(setGame.Id);

                        additionalApp.ApplicationPath = FileHelper.GetRelativePath(fileTargetPath);
                        if (!string.IsNullOrEmpty(romImportOperation.EmulatorId))
                        {
                            additionalApp.UseEmulator = true;
                            additionalApp.EmulatorId = romImportOperation.EmulatorId;
                        }

                        additionalApp.Version = RomFile.GetRomVersion(fileDescriptorResult.FileName, romImportTask.UseFolderNames);
                        additionalApp.Region = fileDescriptorResult.Region;
                        additionalApp.Name = fileDescriptorResult.GetAdditionalAppName(romImportTask.UseFolderNames);
                        additionalApp.Priority = priorityNumber;
                        // Disc and side numbers are parsed here from the target path, while the
                        // version and title still come from the source file name.
                        additionalApp.Disc = NamingHelper.ParseDiscNumberFromFileName(fileTargetPath, out var sideA, out var sideB);
                        additionalApp.SideA = sideA;
                        additionalApp.SideB = sideB;
                        priorityNumber++;

                        setGame.AdditionalApplications.Add(additionalApp);

                        if (fileDescriptorResult == fileDescriptorResults[0])
                        {
                            setGame.ApplicationPath = FileHelper.GetRelativePath(fileTargetPath);
                            setGame.Region = fileDescriptorResult.Region;
                            setGame.Version = RomFile.GetRomVersion(fileDescriptorResult.FileName, romImportTask.UseFolderNames);
                            var platformBase = Root.DataManager.Platforms.TryGetValue(platform, out var value) ? value : null;
                            setGame.Title = NamingHelper.GetTitleFromFileName(romImportTask.UseFolderNames ? Path.GetDirectoryName(fileDescriptorResult.FileName) : fileDescriptorResult.FileName, null, platformBase?.ScrapeAs ?? platform, romImportTask.UseFolderNames)?.Replace(" - ", ": ");
                        }
                    }
                }
                else
                {
                    setGame.ApplicationPath = FileHelper.GetRelativePath(
                        MoveOrCopyRomFile(romImportTask, setGame, operation.FilePath, platform));
                }
            }
            else if (romImportTask?.UseMameData == true)
            {
                // When MAME files stay in place, the MAME record for the final launch path
                // overrides each field that it has a value for. Empty MAME values leave the
                // existing field unchanged.
                var mameFileResult = LocalDb.GetMameFileResult(setGame.ApplicationPath);
                setGame.Region = !string.IsNullOrEmpty(mameFileResult.Region) ? mameFileResult.Region : setGame.Region;
                setGame.Version = !string.IsNullOrEmpty(mameFileResult.Version) ? mameFileResult.Version : setGame.Version;
                setGame.CloneOf = !string.IsNullOrEmpty(mameFileResult.CloneOf) ? mameFileResult.CloneOf : setGame.CloneOf;
                setGame.Title = !string.IsNullOrEmpty(mameFileResult.Name) ? mameFileResult.Name.Replace(" - ", ": ") : setGame.Title;
                setGame.Publisher = !string.IsNullOrEmpty(mameFileResult.Publisher) ? mameFileResult.Publisher : setGame.Publisher;
                setGame.Developer = !string.IsNullOrEmpty(mameFileResult.Developer) ? mameFileResult.Developer : setGame.Developer;
                setGame.Series = !string.IsNullOrEmpty(mameFileResult.Series) ? mameFileResult.Series : setGame.Series;
                setGame.PlayMode = !string.IsNullOrEmpty(mameFileResult.PlayMode) ? mameFileResult.PlayMode : setGame.PlayMode;
                setGame.Status = !string.IsNullOrEmpty(mameFileResult.Status) ? mameFileResult.Status : setGame.Status;
                setGame.GenresString = !string.IsNullOrEmpty(mameFileResult.Genre) ? mameFileResult.Genre : setGame.GenresString;
                setGame.Source = !string.IsNullOrEmpty(mameFileResult.Source) ? mameFileResult.Source : setGame.Source;
            }
            else if (dosImportTask != null && task.CopyMode != ImportCopyMode.None)
            {
                // A DOS game's folder is moved or copied as a whole. A failure adds an error
                // naming the source root folder, and the game is still returned.
                App.MainViewModel.WorkingViewModel.ReportProgress(task.CopyMode == ImportCopyMode.Copy
                    ? Strings.MessageCopyingFiles
                    : Strings.MessageMovingFiles);

                try
                {
                    dosImportTask.MoveOrCopyGameFolder(setGame, platform, App.GameDirectoryMonitor);
                }
                catch (Exception ex)
                {
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToMoveOrCopyFolder,
                            dosImportOperation.RootFolderPath, ex.Message));
                }
            }

            // Manual search for ROM imports runs only when the game has a launch path.
            if (romImportTask != null && romImportTask.FindManual && !string.IsNullOrEmpty(setGame.ApplicationPath))
            {
                if (romImportTask.UseFolderNames)
                {
                    // In folder-name mode, every "Manual.pdf" under the game's folder is visited,
                    // and because the loop never breaks, the last one found is kept. If none is
                    // found, the first PDF of any name is used.
                    var manualFiles = Paths.GetFolderFiles(Path.GetDirectoryName(FileHelper.GetFullPath(setGame.ApplicationPath)), "Manual.pdf", SearchOption.AllDirectories);
                    foreach (var manualFile in manualFiles)
                    {
                        setGame.ManualPath = FileHelper.GetRelativePath(manualFile);
                    }

                    if (string.IsNullOrEmpty(setGame.ManualPath))
                    {
                        manualFiles = Paths.GetFolderFiles(Path.GetDirectoryName(FileHelper.GetFullPath(setGame.ApplicationPath)), "*.pdf", SearchOption.AllDirectories);
                        if (manualFiles.Length > 0)
                        {
                            setGame.ManualPath = FileHelper.GetRelativePath(manualFiles[0]);
                        }
                    }
                }
                else
                {
                    // In file-name mode, only a PDF with the same base name beside the ROM counts.
                    // For example, Game (USA).zip looks for Game (USA).pdf in the same folder.
                    var manualFile = FileHelper.GetFullPath(Path.Combine(Path.GetDirectoryName(setGame.ApplicationPath),
                        Path.GetFileNameWithoutExtension(setGame.ApplicationPath) + ".pdf"));
                    if (File.Exists(manualFile))
                    {
                        setGame.ManualPath = FileHelper.GetRelativePath(manualFile);
                    }
                }
            }
            else if (dosImportTask != null && dosImportTask.FindManual)
            {
                // DOS manuals prefer the first "Manual.pdf" under the root folder, and fall back
                // to the first PDF of any name.
                var manualFiles = Paths.GetFolderFiles(
                    FileHelper.GetFullPath(setGame.RootFolder), "Manual.pdf", SearchOption.AllDirectories);
                foreach (var manualFile in manualFiles)
                {
                    setGame.ManualPath = FileHelper.GetRelativePath(manualFile);
                    break;
                }

                if (string.IsNullOrEmpty(setGame.ManualPath))
                {
                    // Load any pdf as a fallback
                    manualFiles = Paths.GetFolderFiles(
                        FileHelper.GetFullPath(setGame.RootFolder), "*.pdf", SearchOption.AllDirectories);
                    foreach (var manualFile in manualFiles)
                    {
                        setGame.ManualPath = FileHelper.GetRelativePath(manualFile);
                        break;
                    }
                }
            }
            else if (gogImportTask != null && gogImportTask.FindManual &&
                !string.IsNullOrEmpty(setGame.ApplicationPath) &&
                string.IsNullOrEmpty(setGame.ManualPath))
            {
                // GOG manuals take the first PDF under the root folder, and only when no manual is
                // set yet.
                var manualFiles = Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder), "*.pdf", SearchOption.AllDirectories);
                foreach (var manualFile in manualFiles)
                {
                    setGame.ManualPath = FileHelper.GetRelativePath(manualFile);
                    break;
                }
            }

            // DOSBox configuration prefers the first "dosbox.conf" and falls back to the first
            // .conf file of any name under the root folder.
            if (dosImportTask != null && dosImportTask.FindDosBoxConf)
            {
                var configFiles = Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder),
                    "dosbox.conf", SearchOption.AllDirectories);
                foreach (var configFile in configFiles)
                {
                    setGame.DosBoxConfigurationPath = FileHelper.GetRelativePath(configFile);
                    break;
                }

                if (string.IsNullOrEmpty(setGame.DosBoxConfigurationPath))
                {
                    configFiles = Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder), "*.conf",
                        SearchOption.AllDirectories);
                    {
                        foreach (var configFile in configFiles)
                        {
                            setGame.DosBoxConfigurationPath = FileHelper.GetRelativePath(configFile);
                            break;
                        }
                    }
                }
            }

            // The first .cue image found is mounted as drive D of type CD-ROM/ISO. An .iso file is
            // tried only when no .cue was found.
            if (dosImportTask != null && dosImportTask.FindMounts)
            {
                var cueFiles = Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder), "*.cue", SearchOption.AllDirectories);
                foreach (var cueFile in cueFiles)
                {
                    setGame.Mounts.Add(new Mount(setGame.Id, "File", FileHelper.GetRelativePath(cueFile), 'D', "CD-ROM/ISO", "ISO"));
                    break;
                }

                if (setGame.Mounts.Count == 0)
                {
                    cueFiles = Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder), "*.iso", SearchOption.AllDirectories);
                    foreach (var cueFile in cueFiles)
                    {
                        setGame.Mounts.Add(new Mount(setGame.Id, "File", FileHelper.GetRelativePath(cueFile), 'D', "CD-ROM/ISO", "ISO"));
                        break;
                    }
                }
            }

            // A setup program is searched for by base name (SETUP, INSTALL, CONFIG or SETSOUND,
            // compared in upper case, so Setup.exe matches). .exe files are searched first, then
            // .com, then .bat, and each later type is tried only if nothing was found before.
            if (dosImportTask != null && dosImportTask.FindSetup)
            {
                foreach (var exeFile in Paths.GetFolderFiles(FileHelper.GetFullPath(setGame.RootFolder), "*.exe", SearchOption.AllDirectories))
                {
                    var filePath = exeFile;
                    var fileName = Path.GetFileNameWithoutExtension(filePath).ToUpperInvariant();
                    if (fileName == "SETUP" || fileName == "INSTALL" || fileName == "CONFIG" || fileName == "SETSOUND")
                    {
                        setGame.ConfigurationPath = FileHelper.GetRelativePath(filePath);
                        break;
                    }
                }

                if (string.IsNullOrEmpty(setGame.ConfigurationPath))
                {
                    foreach (var exeFile in Paths.GetFolderFiles(
                        FileHelper.GetFullPath(setGame.RootFolder), "*.com", SearchOption.AllDirectories))
                    {
                        var filePath = exeFile;
                        var fileName = Path.GetFileNameWithoutExtension(filePath).ToUpperInvariant();
                        if (fileName == "SETUP" || fileName == "INSTALL" || fileName == "CONFIG" || fileName == "SETSOUND")
                        {
                            setGame.ConfigurationPath = FileHelper.GetRelativePath(filePath);
                            break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(setGame.ConfigurationPath))
                {
                    foreach (var exeFile in Paths.GetFolderFiles(
                        FileHelper.GetFullPath(setGame.RootFolder), "*.bat", SearchOption.AllDirectories))
                    {
                        var filePath = exeFile;
                        var fileName = Path.GetFileNameWithoutExtension(filePath).ToUpperInvariant();
                        if (fileName == "SETUP" || fileName == "INSTALL" || fileName == "CONFIG" || fileName == "SETSOUND")
                        {
                            setGame.ConfigurationPath = FileHelper.GetRelativePath(filePath);
                            break;
                        }
                    }
                }
            }

            // At this point every merge, skip and failure path has already returned, so the fully
            // populated new game is returned for the caller to add.
            return setGame;
        }
    }
}
