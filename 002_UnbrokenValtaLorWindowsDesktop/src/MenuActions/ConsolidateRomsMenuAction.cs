/*
 * Merges duplicate games on the selected emulated platform into one entry per title group. The
 * merge moves each duplicate's launch path and extra applications onto the best-ranked copy and
 * deletes the other copies. OnSelect checks the busy state and the sidebar filter, asks for
 * confirmation, stops the bulk image queue and shows an indeterminate progress message. It then
 * does all the work in a queued job. That job maps titles and local database alternate titles to
 * games, groups games that share any title, ranks each group by the preferred regions, folds
 * lower-ranked games into the first, then saves, refreshes the sidebar, calls the image queue
 * processing again and reports the counts on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using Threading = Unbroken.ValtaLor.Windows.Threading;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Menu action that consolidates duplicate ROM entries for whichever platform is selected in
    /// the sidebar filter.
    /// </summary>
    public class ConsolidateRomsMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Blocks the action while the working panel is visible, unless that panel belongs
                // to the bulk image download queue, which this action stops itself further down.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                // The action needs a platform filter; with any other filter type it returns
                // without a message.
                if (App.MainViewModel.SideBarViewModel.SelectedFilterType != FilterTypes.Platform)
                {
                    return;
                }

                string platformName = App.MainViewModel.SideBarViewModel.SelectedFilterValue;

                if (!string.IsNullOrEmpty(platformName))
                {
                    // GetOrAdd creates and stores a new Platform under this name when none exists
                    // yet, so the cast and the IsEmulated check always have an object to work on.
                    var platform = (Platform) Root.DataManager.Platforms.GetOrAdd(platformName, s => new Platform(s));
                    if (platform.IsEmulated)
                    {
                        // The prompt defaults to No, and the action stops unless the user
                        // explicitly answers Yes.
                        var result =
                            MessageBoxManager.PromptYesNo(
                                    String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageConsolidateRoms, platformName),
                                    MessageBoxResult.No);

                        if (result == MessageBoxResult.No)
                        {
                            return;
                        }

                        // Halts bulk image processing before any games are merged; the queued job
                        // calls ImageDownloaderHelp.ProcessQueue after saving.
                        BulkImageDownloader.StopProcessingQueue();

                        App.MainViewModel.WorkingViewModel.Hide();
                        App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageConsolidatingRoms);

                        //in order to see the above messages this needs to be asynced
                        Threading.Queue(() =>
                        {
                            // The local database platform is looked up by ScrapeAs when it is set,
                            // otherwise by the platform name; the result may be null, which the
                            // null-conditional uses below allow for.
                            LocalDbPlatform localDbPlatform =
                                LocalDb.GetPlatform(
                                    string.IsNullOrEmpty(platform.ScrapeAs) ? platform.Name : platform.ScrapeAs);

                            //use MAME files if the platform is set to MAME or its first emulator is MAME
                            List<Emulator> emus =
                                Root.DataManager.GetAllEmulatorsForPlatform(platform.Name, false);

                            // MAME mode is on if the local platform record asks for MAME files or
                            // the first emulator's title starts with "MAME"; a null title yields
                            // false through the == true comparison.
                            bool isMame =
                                (localDbPlatform != null && localDbPlatform.UseMameFiles) ||
                                (emus.Count > 0 && emus[0].Title?.StartsWith("MAME") == true);

                            // queue holds one list per duplicate group, titles maps every known
                            // title to the first game that claimed it, and titleLookup holds each
                            // game's own set of titles to match against.
                            List<List<Game>> queue = new List<List<Game>>();
                            // Keys compare case-insensitively under the current culture, so "Foo"
                            // and "FOO" count as one title claimed by one game.
                            Dictionary<string, Game> titles = new Dictionary<string, Game>(StringComparer.CurrentCultureIgnoreCase);
                            Dictionary<Game, List<string>> titleLookup = new Dictionary<Game, List<string>>();
                            List<Game> games = Root.DataManager.Games.Values.Where(g => g.Platform != null &&
                                    g.Platform.Equals(platform.Name, StringComparison.OrdinalIgnoreCase)).Cast<Game>()
                                .ToList();
                            List<string> processedGameIds = new List<string>();
                            // Starts at the platform's game count and drops by one per game
                            // actually removed; with 10 games and 3 removed, the final message
                            // reports 10 and 7.
                            int consolidateCount = games.Count;
                            // First pass fills titles in game order, so the first game to offer a
                            // title keeps it; if game A is titled "Foo" and a later game B lists
                            // "Foo" as an alternate, "Foo" still maps to A.
                            foreach (Game game in games)
                            {
                                //mark the games title so we can pull it out later since this is our dictionary lookup
                                if (!titles.ContainsKey(game.Title))
                                {
                                    titles.Add(game.Title, game);
                                }

                                LocalDbSearchResultGame localGame = null;
                                // A local database match is looked up by Steam app id first, then
                                // by the stored database id, then by a text search on title, path
                                // and platform, always taking the first result.
                                if (game.HasSteamAppId(out string steamId, false) && int.TryParse(steamId, out int steamAppId))
                                {
                                    localGame =
                                        (LocalDb.SearchBySteamAppId(steamAppId, game.Title).FirstOrDefault() as
                                            LocalDbSearchResult)?.Game;
                                }
                                else if (game.ValtaLorDbId.HasValue)
                                {
                                    localGame = LocalDb.GetGameById(game.ValtaLorDbId.Value);
                                }
                                else
                                {
                                    localGame = (from i in LocalDb.Search(game.Title, game.ApplicationPath,
                                                    localDbPlatform?.Name ?? game.Platform).Cast<LocalDbSearchResult>()
                                                select i.Game).FirstOrDefault();
                                }

                                if (localGame != null)
                                {
                                    // Alternate titles from the local database point back at this
                                    // library game, which lets a differently titled copy be found
                                    // through them.
                                    foreach (LocalDbSearchResultGameAlternateTitle alt in localGame.AlternateTitles)
                                    {
                                        //stick the game and its alt titles into the dictionary
                                        if (!titles.ContainsKey(alt.Title))
                                        {
                                            titles.Add(alt.Title, game);
                                        }
                                    }
                                }
                            }

                            // Second pass builds each game's own match list: its trimmed title,
                            // then the local database main title and alternates, each added at
                            // most once.
                            foreach (Game game in games)
                            {
                                titleLookup.Add(game, new List<string>());

                                //we might have non-lcoaldb games, so try and find the local game title, first by its explicit id, or searching by the steam app id, or all the games
                                if (!string.IsNullOrEmpty(game.Title?.Trim()))
                                {
                                    // Blank or whitespace-only titles are left out so they cannot
                                    // match other games.
                                    titleLookup[game].Add(game.Title?.Trim());
                                }

                                LocalDbSearchResultGame localGame = null;
                                if (game.HasSteamAppId(out string steamId, false) && int.TryParse(steamId, out int steamAppId))
                                {
                                    localGame =
                                        (LocalDb.SearchBySteamAppId(steamAppId, game.Title).FirstOrDefault() as
                                            LocalDbSearchResult)?.Game;
                                }
                                else if (game.ValtaLorDbId.HasValue)
                                {
                                    localGame = LocalDb.GetGameById(game.ValtaLorDbId.Value);
                                }
                                else
                                {
                                    localGame = (from i in LocalDb.Search(game.Title, game.ApplicationPath,
                                                    localDbPlatform?.Name ?? game.Platform).Cast<LocalDbSearchResult>()
                                                select i.Game).FirstOrDefault();
                                }

                                if (localGame != null)
                                {
                                    //this is our indexing title
                                    if (!titleLookup[game].Contains(localGame.Title))
                                    {
                                        // Contains here uses the list's default case-sensitive
                                        // comparison, so titles differing only in case can both be
                                        // added.
                                        titleLookup[game].Add(localGame.Title);
                                    }

                                    //these are the titles we  need to check for matching duplicates
                                    foreach (LocalDbSearchResultGameAlternateTitle alt in localGame.AlternateTitles)
                                    {
                                        if (!titleLookup[game].Contains(alt.Title))
                                        {
                                            titleLookup[game].Add(alt.Title);
                                        }
                                    }
                                }
                            }

                            foreach (var game in games)
                            {
                                // Skips games that were already used to start a group, so the same
                                // cluster does not produce a second group when reached from
                                // another member.
                                if (processedGameIds.Contains(game.Id))
                                {
                                    //we've previously handled this game
                                    continue;
                                }

                                // A dupe is the owner of any titles key that appears in this
                                // game's list (ordinal, case-insensitive) and is not this game;
                                // with A's list {"Foo","Foo (USA)"} and titles {"Foo"→A, "Foo
                                // (USA)"→B}, dupes is [B].
                                var localGameAltTitles = titleLookup[game];
                                //find all its dupes by any of its titles
                                List<Game> dupes = (from title in titles.Keys
                                                    where localGameAltTitles.Contains(title, StringComparer.OrdinalIgnoreCase)
                                                    &&
                                                    titles[title] != game
                                                    select titles[title]).Distinct().ToList();

                                // A game whose titles only lead back to itself forms no group.
                                if (dupes.Count == 0)
                                {
                                    //no dupes so ignore it
                                    continue;
                                }

                                //mark everything as processed
                                processedGameIds.Add(game.Id);
                                // The dupes are marked together with the leading game, so none of
                                // them can start a group of its own later.
                                processedGameIds.AddRange(dupes.Select(d => d.Id));

                                List<Game> allGames = new List<Game>
                                {
                                    game
                                };
                                allGames.AddRange(dupes);
                                // Each queued group holds the leading game followed by its
                                // distinct dupes.
                                queue.Add(allGames);
                            }

                            foreach (List<Game> game in queue)
                            {
                                // Every group built above has at least two games, since dupes is
                                // non-empty and excludes the leading game.
                                if (game.Count > 1)
                                {
                                    if (!isMame)
                                    {
                                        // Games without an application path are dropped; each
                                        // remaining game becomes a RomFile named by its file name
                                        // without extension, then PrioritizeFiles orders them by
                                        // the configured regions.
                                        List<RomFile> romFiles = game.Where(g => !string.IsNullOrEmpty(g.ApplicationPath))
                                            .Select(g =>
                                            {
                                                return new RomFile(Path.GetFileNameWithoutExtension(g.ApplicationPath),
                                                    g.ApplicationPath, platform.Name, g);
                                            }).ToList();
                                        romFiles = RomFile.PrioritizeFiles(romFiles, Root.DataManager.Settings.Regions);
                                        if (romFiles.Count == 0)
                                        {
                                            // If no game in the group has a path, the group is
                                            // left untouched.
                                            continue;
                                        }

                                        // The first file after prioritizing decides which game is
                                        // kept; all others are folded into it.
                                        GameBase bestFirst = romFiles[0].Game;

                                        // Adds the kept game's own ROM as additional application
                                        // 1, with region and version from its file name, unless an
                                        // entry with the same path (case-insensitive) is already
                                        // there.
                                        if (!bestFirst.AdditionalApplications.Any(app => app.ApplicationPath?.Equals(bestFirst.ApplicationPath, StringComparison.OrdinalIgnoreCase) == true))
                                        {
                                            bestFirst.AdditionalApplications.Add(AdditionalApplication.GetFromGame(bestFirst.Id, (Game) bestFirst, 1, romFiles[0].Region, RomFile.GetRomVersion(romFiles[0].FileName, false)));
                                        }

                                        // The other ROMs are numbered from 2 upwards in priority
                                        // order.
                                        int appindex2 = 2;
                                        foreach (RomFile others in romFiles)
                                        {
                                            // Skips the kept game and any game no longer in the
                                            // DataManager, for example one already removed while
                                            // merging an earlier group.
                                            if (others.Game.Id != romFiles[0].Game.Id && Root.DataManager.Games.ContainsKey(others.Game.Id))
                                            {
                                                bestFirst.AdditionalApplications.Add(AdditionalApplication.GetFromGame(bestFirst.Id, (Game) others.Game, appindex2, others.Region, RomFile.GetRomVersion(others.FileName, false)));
                                                appindex2++;

                                                //drag over all the extra additional apps to the new game
                                                foreach (AdditionalApplicationBase extra in others.Game.AdditionalApplications)
                                                {
                                                    // The duplicate's own extra applications move to the
                                                    // kept game and are re-pointed at its id, unless the
                                                    // kept game already has an entry for that path.
                                                    if (!bestFirst.AdditionalApplications.Any(keepApp =>
                                                            keepApp.ApplicationPath?.Equals(extra.ApplicationPath,
                                                                StringComparison.OrdinalIgnoreCase) == true))
                                                    {
                                                        extra.GameId = bestFirst.Id;
                                                        bestFirst.AdditionalApplications.Add(extra);
                                                    }
                                                }

                                                // TryRemove reports false if the game is already
                                                // gone, so consolidateCount only drops for real
                                                // removals.
                                                if (Root.DataManager.Games.TryRemove(others.Game.Id, out GameBase _))
                                                {
                                                    consolidateCount--;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // MAME mode ranks the same way but builds a MameFileResult
                                        // from the local database for each path and takes region
                                        // and version from that result instead of parsing the file
                                        // name.
                                        List<MameFileResult> mfilesorted = game
                                            .Where(g => !string.IsNullOrEmpty(g.ApplicationPath))
                                            .Select(g => { return LocalDb.GetMameFileResult(g.ApplicationPath, false, g); }).ToList();
                                        mfilesorted = RomFile.PrioritizeMameFiles(mfilesorted, Root.DataManager.Settings.Regions);
                                        // If no game in the group has a path, the group is left
                                        // untouched.
                                        if (mfilesorted.Count == 0)
                                        {
                                            continue;
                                        }

                                        GameBase bestFirst = mfilesorted[0].Game;

                                        if (!bestFirst.AdditionalApplications.Any(app => app.ApplicationPath?.Equals(bestFirst.ApplicationPath, StringComparison.OrdinalIgnoreCase) == true))
                                        {
                                            // Adds the kept game's own file as additional
                                            // application 1 unless an entry with the same path is
                                            // already there.
                                            bestFirst.AdditionalApplications.Add(AdditionalApplication.GetFromGame(bestFirst.Id, (Game) bestFirst, 1, mfilesorted[0].Region, mfilesorted[0].Version));
                                        }

                                        int appindex2 = 2;
                                        foreach (MameFileResult others in mfilesorted)
                                        {
                                            // Skips the kept game and any game no longer in the
                                            // DataManager, as in the non-MAME branch.
                                            if (others.Game.Id != mfilesorted[0].Game.Id && Root.DataManager.Games.ContainsKey(others.Game.Id))
                                            {
                                                bestFirst.AdditionalApplications.Add(AdditionalApplication.GetFromGame(bestFirst.Id, (Game) others.Game, appindex2, others.Region, others.Version));
                                                appindex2++;

                                                //drag over all the extra additional apps to the new game
                                                foreach (AdditionalApplicationBase extra in others.Game.AdditionalApplications)
                                                {
                                                    // Extra applications move over unless the kept game
                                                    // already has an entry with the same path, and they
                                                    // are re-pointed at the kept game's id.
                                                    if (!bestFirst.AdditionalApplications.Any(keepApp =>
                                                            keepApp.ApplicationPath?.Equals(extra.ApplicationPath,
                                                                StringComparison.OrdinalIgnoreCase) == true))
                                                    {
                                                        extra.GameId = bestFirst.Id;
                                                        bestFirst.AdditionalApplications.Add(extra);
                                                    }
                                                }

                                                // As above, the count drops only when the removal
                                                // actually succeeds.
                                                if (Root.DataManager.Games.TryRemove(others.Game.Id, out GameBase _))
                                                {
                                                    consolidateCount--;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Saving, sidebar refresh, hiding the progress view and calling image
                            // queue processing all run from the queued job, after every group has
                            // been merged.
                            Root.DataManager.Save();
                            App.MainViewModel.SideBarViewModel.Repopulate();
                            App.MainViewModel.WorkingViewModel.Hide();
                            ImageDownloaderHelp.ProcessQueue();

                            // The summary is marshalled through Threading.Invoke at Input
                            // priority; it reports the starting game count for the platform and
                            // the count left after removals.
                            Threading.Invoke(() =>
                            {
                                MessageBoxManager.ShowInfo(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageSuccessfullyConsolidated, games.Count, consolidateCount));
                            }, DispatcherPriority.Input);
                        });
                    }
                    else
                    {
                        MessageBoxManager.ShowError(Strings.ErrorNotRomBased);
                    }
                }
            }
        }

        /// <summary>
        /// Static entry point that runs the same flow through a new instance, for callers that have
        /// no menu item to select.
        /// </summary>
        public static void Go()
        {
            new ConsolidateRomsMenuAction().OnSelect();
        }
    }
}
