/*
 * Finds library entries whose files no longer exist and, after the user confirms, removes or
 * repairs them; it also builds import candidates from installed and account-owned games on
 * external stores. RemoveMissingGamesAndApps stops the bulk image queue, queues ScanAndRemove on
 * the threading helper, gets a MissingEntries result from FindMissingGamesAndApps, shows up to 20
 * affected entries in a yes/no prompt and, if accepted, edits Root.DataManager.Games, drops empty
 * platforms and saves. ScanForInstalledGames and ScanForGames return dictionaries keyed by launch
 * URI, so a game found twice appears once. ScanForGames does part of its work on a second thread
 * it waits for, and passes any expired store login back through its out parameter.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Amazon;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using static Unbroken.ValtaLor.Windows.Integrations.Steam;
using Unbroken.ValtaLor.Windows.Integrations.Uplay;
using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;
using Unbroken.ValtaLor.Windows.Integrations.Ea;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using System.Linq;
using System;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Integrations.Xbox;
using Platform = Unbroken.ValtaLor.Windows.Data.Platform;
using System.Collections.Generic;

namespace Unbroken.ValtaLor.Windows.Desktop.Processes;

public static class Scanning
{
    /// <summary>
    /// Holds the three result sets of one scan: games whose main path is gone with no fallback,
    /// games with missing extra apps, and games whose main path is gone but have an existing app to
    /// take its place. The accessor names differ from the field names, and the accessors return the
    /// live collections, so FindMissingGamesAndApps fills them in place.
    /// </summary>
    private class MissingEntries
    {
        private readonly List<Game> _gamesToTransform = new List<Game>();

        private readonly Dictionary<Game, List<AdditionalApplication>> _gamesWithAdditionalApps =
            new Dictionary<Game, List<AdditionalApplication>>();

        private readonly Dictionary<Game, AdditionalApplication> _gamesWithNonexistentAppPaths =
            new Dictionary<Game, AdditionalApplication>();

        public List<Game> GamesToRemove()
        {
            return _gamesToTransform;
        }

        public Dictionary<Game, List<AdditionalApplication>> GamesWithMissingApps()
        {
            return _gamesWithAdditionalApps;
        }

        public Dictionary<Game, AdditionalApplication> GamesWithReplacementApps()
        {
            return _gamesWithNonexistentAppPaths;
        }

        /// <summary>
        /// Counts games, not apps: a game with three missing apps adds 1. A game can sit in two
        /// sets at once (all apps missing and main path missing puts it in the missing-apps and
        /// removal sets) and is counted in each.
        /// </summary>
        public int TotalCount()
        {
            return GamesToRemove().Count + GamesWithMissingApps().Count +
                   GamesWithReplacementApps().Count;
        }
    }

    /// <summary>
    /// Forwards to WinScanning, so reading or setting it here and there gives the same flag.
    /// </summary>
    public static bool FilePathCachePopulated
    {
        get => WinScanning.FilePathCachePopulated;
        set => WinScanning.FilePathCachePopulated = value;
    }

    /// <summary>
    /// Passes straight through to WinScanning, which picks one path out of files for the given
    /// platform.
    /// </summary>
    public static string? GetBestRomFileToUse(string? platform, List<string> files)
    {
        return WinScanning.GetBestRomFileToUse(platform, files);
    }

    /// <summary>
    /// With platform null every platform is scanned; otherwise only that one. The work runs through
    /// Threading.Queue, so this call returns before the scan or the prompt happen.
    /// </summary>
    public static void RemoveMissingGamesAndApps(Platform? platform = null)
    {
        // Refuses to start while the working view is shown for anything other than the bulk image
        // queue; a running image queue alone does not block the scan.
        if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
        {
            MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
            return;
        }

        // The image queue is paused for the scan and resumed by ImageDownloaderHelp.ProcessQueue
        // on each normal exit of ScanAndRemove: nothing found, prompt declined, or removal done.
        BulkImageDownloader.StopProcessingQueue();

        App.MainViewModel.WorkingViewModel.Hide();
        // The label gets an empty platform name here; FindMissingGamesAndApps later reports
        // progress with the real platform name.
        App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageSearchingForRemovedRoms,
            string.Format(
                CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, string.Empty));

        Threading.Queue(ScanAndRemove);

        return;

        void ScanAndRemove()
        {
            var entry = FindMissingGamesAndApps(platform);

            // With nothing found, the UI work (hide, resume images, info box) is posted through
            // Threading.Invoke at input priority and no prompt is shown.
            if (entry.TotalCount() == 0)
            {
                Threading.Invoke(() =>
                {
                    App.MainViewModel.WorkingViewModel.Hide();

                    ImageDownloaderHelp.ProcessQueue();

                    MessageBoxManager.ShowInfo(Strings.MessageNoMissingRomsWereFound);
                }, DispatcherPriority.Input);

                return;
            }

            // sb becomes the list inside the prompt text. gamesToDisplay drops identical lines, so
            // two entries with the same title and platform show, and count toward the limit, once.
            var sb = new StringBuilder();
            var gamesToDisplay = new HashSet<string>();

            // collect all the game paths
            var gamesDisplayedCount = 0;
            // Games to delete are listed first, then games with missing apps, then games getting a
            // replacement, until 20 distinct lines are collected.
            foreach (var game in entry.GamesToRemove())
            {
                if (gamesToDisplay.Add($"{game.Title}, {game.Platform}\r\n"))
                {
                    gamesDisplayedCount++;
                }

                // The check follows Add, so the list stops at exactly 20 distinct lines rather
                // than 21.
                if (gamesDisplayedCount >= 20)
                {
                    break;
                }
            }

            // collect all the app paths
            if (gamesDisplayedCount < 20)
            {
                foreach (var kvp in entry.GamesWithMissingApps())
                {
                    foreach (var app in kvp.Value)
                    {
                        // Uses the app's Version when it is not blank, else its Name; for title
                        // "Quest", a blank version and name "Disc 2", the line is "Quest Disc 2, "
                        // followed by the platform.
                        if (gamesToDisplay.Add(
                                $"{kvp.Key.Title} {(!string.IsNullOrWhiteSpace(app.Version) ? app.Version : app.Name)}, {kvp.Key.Platform}\r\n"))
                        {
                            gamesDisplayedCount++;
                        }

                        if (gamesDisplayedCount >= 20)
                        {
                            break;
                        }
                    }

                    // The break above leaves only the inner app loop; this check also ends the
                    // loop over games.
                    if (gamesDisplayedCount >= 20)
                    {
                        break;
                    }
                }
            }

            // collect all the non-existent additional apps
            if (gamesDisplayedCount < 20)
            {
                foreach (var kvp in entry.GamesWithReplacementApps())
                {
                    // Shows the game's current Version, read before the removal step overwrites it
                    // with the replacement app's version.
                    if (gamesToDisplay.Add(
                            $"{kvp.Key.Title} {kvp.Key.Version}, {kvp.Key.Platform}\r\n"))
                    {
                        gamesDisplayedCount++;
                    }

                    if (gamesDisplayedCount >= 20)
                    {
                        break;
                    }
                }
            }

            foreach (var gameTitle in gamesToDisplay)
            {
                sb.Append(gameTitle);
            }

            // Once the limit is reached the rest is summarised as a count; with a TotalCount of 35
            // the added line reports 15 more.
            if (gamesDisplayedCount >= 20)
            {
                sb.Append(string.Format(CultureInfo.CurrentCulture, Strings.MessageAndXMore,
                              entry.TotalCount() - 20) +
                          "\r\n");
            }

            // Starts false, so if RemovePrompt does not set it the scan ends with no data changed.
            var removeFromDatabase = false;
            // removeFromDatabase is read right after this call, so the user's answer is expected
            // to be recorded by the time Invoke returns.
            Threading.Invoke(RemovePrompt, DispatcherPriority.Input);
            if (!removeFromDatabase)
            {
                ImageDownloaderHelp.ProcessQueue();
                return;
            }

            // The data is reloaded before editing, which is why each step below first checks the
            // game id is still in Games and skips any game removed meanwhile.
            Root.DataManager.ReloadIfNeeded();

            var numberRemoved = 0;

            foreach (var game in entry.GamesToRemove())
            {
                // A game that also had missing apps is deleted here, and the later ContainsKey
                // check then skips it, so it is counted once.
                if (Root.DataManager.Games.ContainsKey(game.Id))
                {
                    // Each edit below first calls MarkGamePlatformChanged on the affected game,
                    // before the game is removed or changed.
                    DataManagerBase.MarkGamePlatformChanged(game);
                    Root.DataManager.Games.TryRemove(game.Id, out _);
                    numberRemoved++;
                }
            }

            foreach (var kvp in entry.GamesWithMissingApps())
            {
                if (Root.DataManager.Games.ContainsKey(kvp.Key.Id))
                {
                    DataManagerBase.MarkGamePlatformChanged(kvp.Key);
                    // Rebuilds the app collection without the missing apps instead of removing
                    // items in place; equality is whatever Contains uses on the recorded
                    // AdditionalApplication objects.
                    var remainingApps = new BlockingCollection<AdditionalApplicationBase>();
                    foreach (var app in kvp.Key.AdditionalApplications)
                    {
                        if (kvp.Value.Contains(app))
                        {
                            continue;
                        }

                        remainingApps.Add(app);
                    }

                    Root.DataManager.Games[kvp.Key.Id].AdditionalApplications = remainingApps;
                    // Counted once per game however many apps were dropped, so the final message
                    // is a count of games touched.
                    numberRemoved++;
                }
            }

            foreach (var kvp in entry.GamesWithReplacementApps())
            {
                if (Root.DataManager.Games.ContainsKey(kvp.Key.Id))
                {
                    DataManagerBase.MarkGamePlatformChanged(kvp.Key);
                    // The game takes over the existing app's path, launch settings and metadata;
                    // the app itself stays in the game's additional applications.
                    kvp.Key.ApplicationPath = kvp.Value.ApplicationPath;
                    kvp.Key.Version = kvp.Value.Version;
                    kvp.Key.EmulatorId = kvp.Value.EmulatorId;
                    kvp.Key.CommandLine = kvp.Value.CommandLine;
                    kvp.Key.UseDosBox = kvp.Value.UseDosBox;
                    kvp.Key.Region = kvp.Value.Region;
                    kvp.Key.Developer = kvp.Value.Developer;
                    kvp.Key.Publisher = kvp.Value.Publisher;
                    kvp.Key.Status = kvp.Value.Status;
                    kvp.Key.ReleaseDate = kvp.Value.ReleaseDate;
                    kvp.Key.Installed = kvp.Value.Installed;

                    numberRemoved++;
                }
            }

            // Platforms left without games are removed, and their folders are no longer watched
            // for changes.
            var removedPlatforms = Root.DataManager.RemoveEmptyPlatforms();
            foreach (var platformToStopWatching in removedPlatforms)
            {
                App.GameDirectoryMonitor.StopWatching(platformToStopWatching);
            }

            // Saved once after all three passes, then the sidebar is rebuilt so removed games and
            // platforms disappear from it.
            Root.DataManager.Save();
            App.MainViewModel.SideBarViewModel.Repopulate(true, true);

            App.MainViewModel.WorkingViewModel.Hide();

            ImageDownloaderHelp.ProcessQueue();

            // numberRemoved is final here, so the local function reads the completed count.
            Threading.Invoke(ShowRemovedCount, DispatcherPriority.Input);

            return;

            void ShowRemovedCount()
            {
                MessageBoxManager.ShowInfo(string.Format(
                    CultureInfo.CurrentCulture, Strings.MessageGamesRemovedSuccessfully,
                    numberRemoved));
            }

            void RemovePrompt()
            {
                // The default answer is No, and the message embeds the collected list in sb.
                if (MessageBoxManager.PromptYesNo(
                        string.Format(CultureInfo.CurrentCulture, Strings.MessageRomsNoLongerFound, sb),
                        MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    removeFromDatabase = true;
                }
                else
                {
                    // On a declined prompt the working view is hidden here; the caller then
                    // resumes the image queue.
                    App.MainViewModel.WorkingViewModel.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Walks every game on each emulated platform in scope, checks the main path and the qualifying
    /// additional apps against the file system, and sorts each game into at most the missing-apps
    /// set plus one of the removal or replacement sets.
    /// </summary>
    private static MissingEntries FindMissingGamesAndApps(Platform? platform)
    {
        var platformsToScan = new List<PlatformBase>();
        if (platform != null)
        {
            platformsToScan.Add(platform);
        }
        else
        {
            // Without a platform argument, every platform known to the data manager is scanned,
            // emulated or not, and filtered below.
            platformsToScan = Root.DataManager.Platforms.Values.ToList();
        }

        var entry = new MissingEntries();

        foreach (var currentPlatform in platformsToScan)
        {
            // The cast needs every scanned entry to be a Platform; platforms that are not emulated
            // are left out of the scan entirely.
            if (!((Platform)currentPlatform).IsEmulated)
            {
                continue;
            }

            var progressCounter = 0;
            // Games match by platform name ignoring case; ToList takes a snapshot so the count
            // used for progress stays fixed while looping.
            var gamesToScan = Root.DataManager.Games.Values
                .Where(g => g.Platform != null && g.Platform.Equals(currentPlatform.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var g in gamesToScan)
            {
                App.MainViewModel.WorkingViewModel.ReportProgress(progressCounter++, gamesToScan.Count,
                    Strings.MessageSearchingForRemovedRoms,
                    string.Format(
                        CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, currentPlatform.Name));

                var game = (Game)g;

                AdditionalApplication? missingExistingApp = null;
                if (game.AdditionalApplications != null)
                {
                    // OfType also drops null entries, so the pattern check below never sees a null
                    // app.
                    foreach (var app in game.AdditionalApplications.OfType<AdditionalApplicationBase?>())
                    {
                        // Only apps run through the emulator that are not auto-run before or after
                        // the game, and that have a non-blank path, are checked; all others are
                        // ignored.
                        if (app is not { UseEmulator: true, AutoRunBefore: false, AutoRunAfter: false } ||
                            string.IsNullOrWhiteSpace(app.ApplicationPath))
                        {
                            continue;
                        }

                        // If resolving or checking one app's path throws, only that app is skipped
                        // and the scan goes on.
                        try
                        {
                            var appPath = FileHelper.GetFullPath(app.ApplicationPath);
                            // A path counts as present if it names either a file or a directory.
                            if (!File.Exists(appPath) && !Directory.Exists(appPath))
                            {
                                if (!entry.GamesWithMissingApps().ContainsKey(game))
                                {
                                    entry.GamesWithMissingApps().Add(game, new List<AdditionalApplication>());
                                }

                                entry.GamesWithMissingApps()[game].Add((AdditionalApplication)app);
                            }
                            else
                            {
                                // Keeps the first app whose path exists; it becomes the
                                // replacement if the game's own path turns out missing.
                                missingExistingApp ??= (AdditionalApplication)app;
                            }
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }

                // Paths containing "://" are launch URIs rather than files, so they are never
                // checked or marked missing.
                if (!string.IsNullOrEmpty(game.ApplicationPath) && !game.ApplicationPath.Contains("://"))
                {
                    try
                    {
                        var appPath = FileHelper.GetFullPath(game.ApplicationPath);
                        if (!File.Exists(appPath) && !Directory.Exists(appPath))
                        {
                            // A game with a missing main path is repaired from an existing app
                            // when one was found; only games with no such app are queued for
                            // deletion.
                            if (missingExistingApp != null)
                            {
                                entry.GamesWithReplacementApps().Add(game, missingExistingApp);
                            }
                            else
                            {
                                entry.GamesToRemove().Add(game);
                            }
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }
        }

        return entry;
    }

    /// <summary>
    /// Builds import entries for installed games only, for each store whose auto-import setting is
    /// not Off, keyed by the same launch URI stored in ApplicationPath. With no settings loaded the
    /// result is empty.
    /// </summary>
    public static Dictionary<string, AutoImportGame> ScanForInstalledGames()
    {
        var scanResults = new Dictionary<string, AutoImportGame>();
        
        var settings = Root.DataManager.Settings;

        if (settings == null)
        {
            return scanResults;
        }

        // Steam
        if (settings.SteamAutoImport != Settings.AutomatedImport.Off)
        {
            // Each Steam entry gets a launch URI and a poster URL built from the same app id.
            var installedIds = Integrations.Steam.GetInstalledAppIds();
            foreach (var (id, title) in installedIds)
            {
                // Unlike ScanForGames this uses Add rather than TryAdd and does not skip blank
                // ids.
                scanResults.Add($"steam://rungameid/{id}", new AutoImportGame
                {
                    ApplicationPath = $"steam://rungameid/{id}",
                    IsInstalled = true,
                    PosterImageType = "Steam Poster",
                    PosterUrl = $"https://steamcdn-a.akamaihd.net/steam/apps/{id}/library_600x900_2x.jpg",
                    Title = title
                });
            }
        }

        // GOG
        if (settings.GogAutoImport != Settings.AutomatedImport.Off)
        {
            var installedIds = Gog.GetInstalledAppIds();
            foreach (var (id, title) in installedIds)
            {
                // The GOG title carries the game name and folder joined by '|'; splitting into at
                // most two parts turns "Name|Folder" into "Name" and "Folder" and keeps any later
                // '|' in the folder.
                var split = title.Split('|', 2);
                scanResults.Add($"gog://{id}", new AutoImportGogGame
                {
                    IsInstalled = true,
                    Title = split[0],
                    GogAppId = id,
                    GameFolder = split[1]
                });
            }
        }

        // Epic Games
        if (settings.EpicGamesAutoImport != Settings.AutomatedImport.Off)
        {
            var installedIds = Epic.GetInstalledGames();
            foreach (var (id, title) in installedIds)
            {
                var game = new AutoImportGame
                {
                    ApplicationPath =
                        $"com.epicgames.launcher://apps/{id}?action=launch&silent=true",
                    IsInstalled = true,
                    Title = title
                };
                // Keyed by the full launch URI, the same string stored as ApplicationPath.
                scanResults.Add(game.ApplicationPath, game);
            }
        }

        // Amazon
        if (settings.AmazonAutoImport != Settings.AutomatedImport.Off)
        {
            var installedIds = AmazonGames.GetInstalledGameIds();
            foreach (var (id, name) in installedIds)
            {
                scanResults.Add($"amazon-games://play/{id}", new AutoImportGame
                {
                    ApplicationPath = $"amazon-games://play/{id}",
                    IsInstalled = true,
                    Title = name
                });
            }
        }
        
        // Ubisoft
        if (settings.UbisoftAutoImport != Settings.AutomatedImport.Off)
        {
            var installedIds = Uplay.GetInstalledIds();
            foreach (var (id, name) in installedIds)
            {
                scanResults.Add($"uplay://launch/{id}", new AutoImportGame
                {
                    ApplicationPath = $"uplay://launch/{id}",
                    IsInstalled = true,
                    Title = name
                });
            }
        }

        // Store order here is Steam, GOG, Epic Games, Amazon, Ubisoft.
        return scanResults;
    }

    /// <summary>
    /// Per store, InstalledOnly imports locally installed games; All imports the account library
    /// with IsInstalled taken from the local install list. TryAdd keeps the first entry for each
    /// URI and skips blank ids. Amazon, GOG, Steam and Ubisoft are scanned on the calling thread,
    /// then EA, Epic Games and Xbox on a second thread this method waits for.
    /// </summary>
    public static Dictionary<string, AutoImportGame> ScanForGames(out bool hasExpiredCredentials)
    {
        hasExpiredCredentials = false;
        
        var scanResults = new Dictionary<string, AutoImportGame>();

        #region Amazon
        if (Root.DataManager.Settings.AmazonAutoImport == Settings.AutomatedImport.InstalledOnly)
        {
            var installedIds = AmazonGames.GetInstalledGameIds();
            foreach (var (id, name) in installedIds)
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    continue;
                }

                // TryAdd keeps the first entry for a key, so a repeated id is ignored instead of
                // throwing.
                scanResults.TryAdd($"amazon-games://play/{id}", new AutoImportGame
                {
                    ApplicationPath = $"amazon-games://play/{id}",
                    IsInstalled = true,
                    Title = name
                });
            }
        }
        else if (Root.DataManager.Settings.AmazonAutoImport == Settings.AutomatedImport.All)
        {
            // Library import needs a logged-in Amazon account; otherwise only installed games are
            // imported and an expired token is reported.
            var isLoggedIn = AmazonAccount.GetIsUserLoggedIn(out var hasExpiredTokens);
            if (isLoggedIn)
            {
                var installedIds = AmazonGames.GetInstalledGameIds();
                var libraryGames = AmazonGames.GetLibraryGames();

                if (libraryGames != null)
                {
                    foreach (var game in libraryGames)
                    {
                        if (string.IsNullOrWhiteSpace(game?.GameId))
                        {
                            continue;
                        }

                        // IsInstalled comes from matching the library id against the local install
                        // list.
                        scanResults.TryAdd($"amazon-games://play/{game.GameId}", new AutoImportGame
                        {
                            ApplicationPath = $"amazon-games://play/{game.GameId}",
                            IsInstalled = installedIds.ContainsKey(game.GameId),
                            Title = game.Title,
                            PosterImageType = "Amazon Poster",
                            PosterUrl = game.PosterUrl
                        });
                    }
                }
            }
            else
            {
                // Being logged out alone does not set the flag; only expired tokens do.
                if (hasExpiredTokens)
                {
                    hasExpiredCredentials = true;
                }
                
                // Just import the installed ones in case things get messed up.
                var installedIds = AmazonGames.GetInstalledGameIds();
                foreach (var (id, name) in installedIds)
                {
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        continue;
                    }

                    scanResults.TryAdd($"amazon-games://play/{id}", new AutoImportGame
                    {
                        ApplicationPath = $"amazon-games://play/{id}",
                        IsInstalled = true,
                        Title = name
                    });
                }
            }
        }
        #endregion
        #region GOG
        if (Root.DataManager.Settings.GogAutoImport == Settings.AutomatedImport.InstalledOnly)
        {
            var installedIds = Gog.GetInstalledAppIds();
            foreach (var (id, title) in installedIds)
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    continue;
                }

                var split = title.Split('|', 2);
                scanResults.TryAdd($"gog://{id}", new AutoImportGogGame
                {
                    IsInstalled = true,
                    Title = split[0],
                    GogAppId = id,
                    GameFolder = split[1]
                });
            }
        }
        else if (Root.DataManager.Settings.GogAutoImport == Settings.AutomatedImport.All)
        {
            // Library import for GOG needs a profile name; without one the code falls back to
            // installed games only.
            if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.GogProfileName))
            {
                var gogData = Gog.GetOwnedGamesFromPublicAccount(Root.DataManager.Settings.GogProfileName);

                if (gogData != null)
                {
                    foreach (var game in gogData)
                    {
                        if (string.IsNullOrWhiteSpace(game?.GogAppId))
                        {
                            continue;
                        }

                        // A GOG game counts as installed exactly when its AppPath is not blank,
                        // and that path becomes the launch path; otherwise ApplicationPath stays
                        // null.
                        scanResults.TryAdd($"gog://{game.GogAppId}", new AutoImportGogGame
                        {
                            Title = game.Title,
                            GogAppId = game.GogAppId,
                            ApplicationPath = !string.IsNullOrWhiteSpace(game.AppPath) ? game.AppPath : null,
                            IsInstalled = !string.IsNullOrWhiteSpace(game.AppPath),
                            HasAchievements = game.HasAchievements,
                            PlayTime = game.Playtime
                        });
                    }
                }
            }
            else
            {
                // Just import the installed ones in case things get messed up.
                var installedIds = Gog.GetInstalledAppIds();
                foreach (var (id, title) in installedIds)
                {
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        continue;
                    }

                    var split = title.Split('|', 2);
                    scanResults.TryAdd($"gog://{id}", new AutoImportGogGame
                    {
                        IsInstalled = true,
                        Title = split[0],
                        GogAppId = id,
                        GameFolder = split[1]
                    });
                }
            }
        }
        #endregion
        #region Steam
        // For Steam the key, launch path and poster URL are all built from the installed app id.
        if (Root.DataManager.Settings.SteamAutoImport == Settings.AutomatedImport.InstalledOnly)
        {
            // ReSharper disable once InconsistentNaming
            var installedAppIds = Integrations.Steam.GetInstalledAppIds();
            foreach (var (id, title) in installedAppIds)
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    continue;
                }

                scanResults.TryAdd($"steam://rungameid/{id}", new AutoImportGame
                {
                    ApplicationPath = $"steam://rungameid/{id}",
                    IsInstalled = true,
                    PosterImageType = "Steam Poster",
                    PosterUrl = $"https://steamcdn-a.akamaihd.net/steam/apps/{id}/library_600x900_2x.jpg",
                    Title = title
                });
            }
        }
        else if (Root.DataManager.Settings.SteamAutoImport == Settings.AutomatedImport.All)
        {
            // ReSharper disable once InconsistentNaming
            var installedAppIds = Integrations.Steam.GetInstalledAppIds();

            // ReSharper disable once InconsistentNaming
            var ownedGames = Integrations.Steam.GetGamesForUser(Root.DataManager.Settings.SteamUserName, Root.DataManager.Settings.SteamApiKey);

            // If the owned-games lookup returns null, nothing from Steam is added in All mode, not
            // even installed games.
            if (ownedGames != null)
            {
                try
                {
                    void ProcessGames(KeyValuePair<int, OwnedSteamGameData> pair)
                    {
                        // PlayTime is multiplied by 60, so a reported 90 becomes 5400; installed
                        // status is matched by the app id as a string.
                        var game = new AutoImportGame
                        {
                            ApplicationPath = $"steam://rungameid/{pair.Key}",
                            HasAchievements = pair.Value.HasAchievements,
                            IsInstalled = installedAppIds.ContainsKey(pair.Key.ToString()),
                            LastPlayed = pair.Value.LastPlayed,
                            PlayTime = pair.Value.PlayTime * 60,
                            PosterImageType = "Steam Poster",
                            PosterUrl = "https://steamcdn-a.akamaihd.net/steam/apps/" + pair.Key + 
                                                       "/library_600x900_2x.jpg",
                            Title = pair.Value.Name
                        };

                        // scanResults is a plain Dictionary, so adds from ProcessGames are
                        // serialized under a lock on it in case ForEach runs it on several
                        // threads.
                        lock (scanResults)
                        {
                            scanResults.TryAdd(game.ApplicationPath, game);
                        }
                    }
                    Threading.ForEach(ownedGames, ProcessGames);
                }
                catch (Exception ex)
                {
                    // An exception during the Steam pass is logged and the scan continues with the
                    // other stores, keeping any Steam entries already added.
                    Root.Logging.PublishError("Exception thrown scanning for Steam games!");
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
        }
        #endregion
        #region Ubisoft
        if (Root.DataManager.Settings.UbisoftAutoImport == Settings.AutomatedImport.InstalledOnly)
        {
            var installedIds = Uplay.GetInstalledIds();
            foreach (var (id, name) in installedIds)
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    continue;
                }

                scanResults.TryAdd($"uplay://launch/{id}", new AutoImportGame
                {
                    ApplicationPath = $"uplay://launch/{id}",
                    IsInstalled = true,
                    Title = name
                });
            }
        }
        else if (Root.DataManager.Settings.UbisoftAutoImport == Settings.AutomatedImport.All)
        {
            // Ubisoft library import only runs when Uplay reports itself installed; otherwise All
            // mode adds nothing from Ubisoft.
            if (Uplay.IsInstalled)
            {
                var libraryGames = Uplay.GetLibraryGames();
                foreach (var game in libraryGames)
                {
                    if (string.IsNullOrWhiteSpace(game?.UplayId))
                    {
                        continue;
                    }

                    // Installed status comes from the library entry itself, and the poster is the
                    // library thumbnail.
                    scanResults.TryAdd($"uplay://launch/{game.UplayId}", new AutoImportGame
                    {
                        ApplicationPath = $"uplay://launch/{game.UplayId}",
                        IsInstalled = game.IsInstalled,
                        Title = game.Name,
                        PosterImageType = "Uplay Thumbnail",
                        PosterUrl = game.ThumbnailImageUrl
                    });
                }
            }
        }
        #endregion

        // A local function cannot use an out parameter, so the flag is copied into a local that
        // ScanAccountLibraries can update and copied back afterwards.
        var expiredCredentials = hasExpiredCredentials;

        // Covers EA, Epic Games and Xbox; its results and the expired flag reach the caller only
        // through the captured scanResults and expiredCredentials.
        void ScanAccountLibraries()
        {
            #region EA
            if (Root.DataManager.Settings.EaAutoImport == Settings.AutomatedImport.InstalledOnly)
            {
                // Ensure auth didn't expire
                var isLoggedIn = EaAccount.IsLoggedIn(out var eaCredentialsExpired);
                if (!isLoggedIn)
                {
                    if (eaCredentialsExpired)
                    {
                        expiredCredentials = true;
                    }
                }
                else
                {
                    // Passing true asks for the simple owned-games list in installed-only form,
                    // and each returned game is marked installed.
                    var ownedGames = EaAccount.GetOwnedGamesSimple(true);
                    foreach (var game in ownedGames)
                    {
                        if (string.IsNullOrWhiteSpace(game?.AppId))
                        {
                            continue;
                        }

                        // EA entries are keyed by app id while ApplicationPath comes from the game
                        // data, so the key is not the launch path as it is for the other stores.
                        scanResults.TryAdd($"ea://{game.AppId}", new AutoImportGame
                        {
                            ApplicationPath = game.ApplicationPath,
                            IsInstalled = true,
                            Title = game.Title,
                            EaRegistryKey = game.RegistryKey
                        });
                    }
                }
            }
            else if (Root.DataManager.Settings.EaAutoImport == Settings.AutomatedImport.All)
            {
                // Ensure auth didn't expire and we're actually logged in
                var isLoggedIn = EaAccount.IsLoggedIn(out var eaCredentialsExpired);
                if (!isLoggedIn)
                {
                    if (eaCredentialsExpired)
                    {
                        expiredCredentials = true;
                    }
                }
                else
                {
                    // Passing false asks for the whole owned list, with installed status taken
                    // from each game.
                    var ownedGames = EaAccount.GetOwnedGamesSimple(false);
                    foreach (var game in ownedGames)
                    {
                        if (string.IsNullOrWhiteSpace(game?.AppId))
                        {
                            continue;
                        }

                        scanResults.TryAdd($"ea://{game.AppId}", new AutoImportGame
                        {
                            ApplicationPath = game.ApplicationPath,
                            IsInstalled = game.IsInstalled,
                            Title = game.Title,
                            EaRegistryKey = game.RegistryKey
                        });
                    }
                }
            }
            #endregion
            #region EpicGames
            if (Root.DataManager.Settings.EpicGamesAutoImport == Settings.AutomatedImport.InstalledOnly)
            {
                var installedIds = Epic.GetInstalledGames();
                foreach (var (id, name) in installedIds)
                {
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        continue;
                    }

                    var game = new AutoImportGame
                    {
                        ApplicationPath =
                            $"com.epicgames.launcher://apps/{id}?action=launch&silent=true",
                        IsInstalled = true,
                        Title = name
                    };
                    scanResults.TryAdd(game.ApplicationPath, game);
                }
            }
            else if (Root.DataManager.Settings.EpicGamesAutoImport == Settings.AutomatedImport.All)
            {
                // Ensure auth didn't expire
                var isLoggedIn = Epic.IsLoggedIn(out var epicCredentialsExpired);
                // When logged out, Epic Games still imports installed games, and reports
                // credentials only if they expired.
                if (!isLoggedIn)
                {
                    if (epicCredentialsExpired)
                    {
                        expiredCredentials = true;
                    }
                    
                    // Just import the installed ones in case things get messed up.
                    var installedIds = Epic.GetInstalledGames();
                    foreach (var (id, name) in installedIds)
                    {
                        if (string.IsNullOrWhiteSpace(id))
                        {
                            continue;
                        }

                        var game = new AutoImportGame
                        {
                            ApplicationPath =
                                $"com.epicgames.launcher://apps/{id}?action=launch&silent=true",
                            IsInstalled = true,
                            Title = name
                        };
                        scanResults.TryAdd(game.ApplicationPath, game);
                    }
                }
                else
                {
                    // Installed ids are read first so each library game can be marked by whether
                    // its id is in the local list.
                    var installedIds = Epic.GetInstalledGames();
                    var libraryGames = Epic.GetLibraryGamesSimple();
                    foreach (var (id, name) in libraryGames)
                    {
                        if (string.IsNullOrWhiteSpace(id))
                        {
                            continue;
                        }

                        var game = new AutoImportGame
                        {
                            ApplicationPath =
                                $"com.epicgames.launcher://apps/{id}?action=launch&silent=true",
                            IsInstalled = installedIds.ContainsKey(id),
                            Title = name
                        };
                        scanResults.TryAdd(game.ApplicationPath, game);
                    }
                }
            }
            #endregion
            #region Xbox
            if (Root.DataManager.Settings.XboxAutoImport != Settings.AutomatedImport.Off)
            {
                try
                {
                    // Tokens are refreshed before the login check; both calls are awaited
                    // synchronously on this thread.
                    XboxAccountClient.RefreshTokens().GetAwaiter().GetResult();
                    if (XboxAccountClient.GetIsUserLoggedIn().GetAwaiter().GetResult())
                    {
                        // The same simple owned-games call serves both modes, with true meaning
                        // installed only.
                        var games = Xbox.GetOwnedGamesSimple(Root.DataManager.Settings.XboxAutoImport == Settings.AutomatedImport.InstalledOnly);
                        foreach (var (id, name) in games)
                        {
                            if (string.IsNullOrWhiteSpace(id))
                            {
                                continue;
                            }

                            // Xbox entries set no IsInstalled value, and any failure in the Xbox
                            // pass is ignored without losing other stores' results.
                            scanResults.TryAdd($"xbox://{id}", new AutoImportGame
                            {
                                ApplicationPath = $"xbox://{id}",
                                Title = name
                            });
                        }
                    }
                }
                catch
                {
                    // Ignored
                }
            }
            #endregion
        }

        // Start followed by Join runs ScanAccountLibraries on its own thread while this method
        // waits, so scanResults and expiredCredentials are complete before being read below.
        var scanThread = new System.Threading.Thread(ScanAccountLibraries);
        scanThread.Start();
        scanThread.Join();

        // Expired credentials from Amazon, EA or Epic Games all end up in this one flag.
        hasExpiredCredentials = expiredCredentials;

        return scanResults;
    }

    public static List<string> ScanForNewRoms(PlatformBase platform, List<string> items = null)
    {
        // The 'as' cast gives null when platform is not a Platform, and that null is what
        // WinScanning then receives.
        return WinScanning.ScanForNewRoms(platform as Platform, items);
    }
}
