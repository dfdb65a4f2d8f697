/*
 * Runs a wizard-driven import of a full arcade ROM set into the library. OnSelect checks that no
 * other working process is running and opens the wizard, whose last page supplies a
 * MameArcadeFullSetImportTask. On a queued background step, ImportGames refreshes local metadata
 * if asked, then builds or updates one Game per ROM entry through ImportGame and queues bezel and
 * media downloads. CompleteImport then asks whether to keep games after a cancellation or errors,
 * merges the games into Root.DataManager, builds the optional playlists, saves, and reports.
 * ImportGames must finish before CompleteImport. The task object collects games and errors across
 * all steps, and the Cancelled flag on App.MainViewModel.WorkingViewModel is polled at each stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

/// <summary>
/// Holds no instance state, so Go can build a throwaway instance for each run.
/// </summary>
public class ImportMameArcadeFullSetMenuAction : WorkingMenuActionBase
{
    public override void OnSelect()
    {
        using (new WaitCursor())
        {
            // A visible working panel blocks the import unless it belongs to the bulk image queue;
            // ShowImportWizard stops that queue once the wizard is confirmed, so the two never
            // share the panel.
            if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
            {
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                return;
            }
            ShowImportWizard();
        }
    }

    /// <summary>
    /// Static entry point for callers that have no menu action instance.
    /// </summary>
    public static void Go() => new ImportMameArcadeFullSetMenuAction().OnSelect();

    /// <summary>
    /// Takes the task as object and casts it, so any other type throws InvalidCastException. It
    /// runs on the queued background step after ImportGames, and routes the Yes/No prompt to the UI
    /// through Threading.Invoke at Input priority.
    /// </summary>
    private static void CompleteImport(object state)
    {
        var mameArcadeFullSetImportTask = (MameArcadeFullSetImportTask)state;

        // A cancelled run with no games is discarded without a prompt. Otherwise the user decides,
        // and answering Yes falls through to the normal save path even though the run was
        // cancelled.
        if (mameArcadeFullSetImportTask.Cancelled)
        {
            bool flag;
            if (mameArcadeFullSetImportTask.Games.Count == 0)
            {
                flag = true;
            }
            else
            {
                // Starts as None, so only an explicit No discards the games; any other outcome
                // keeps them.
                var result = MessageBoxResult.None;
                Threading.Invoke(() =>
                {
                    result = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames,
                        MessageBoxResult.Yes);
                }, DispatcherPriority.Input);
                flag = result == MessageBoxResult.No;
            }

            // Discarding skips the merge and save below, so the collected games are never added to
            // Root.DataManager.Games.
            if (flag)
            {
                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                App.MainViewModel.WorkingViewModel.Hide();
                return;
            }
        }

        // Errors recorded during the import are shown together, and the user can keep the games
        // anyway; No discards them the same way as a cancellation does.
        if (mameArcadeFullSetImportTask.Errors.Count > 0)
        {
            using var form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, mameArcadeFullSetImportTask.Errors.ToArray());
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.No)
            {
                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                App.MainViewModel.WorkingViewModel.Hide();
                return;
            }
        }
        App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSavingGames);
        // Reloads before merging so the games are written into current data. TryAdd inserts new
        // games, and when the Id already exists the indexer replaces the stored game, so matched
        // games are upserted.
        Root.DataManager.ReloadIfNeeded();
        foreach (var game in mameArcadeFullSetImportTask.Games)
        {
            if (!Root.DataManager.Games.TryAdd(game.Id, game))
            {
                Root.DataManager.Games[game.Id] = game;
            }
        }

        // The four playlist flags are independent, so any combination of the playlist steps can
        // run in one import.
        if (mameArcadeFullSetImportTask.CreateMamePlaylists)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageCreatingPlaylists);
            LocalDbWindows.CreateMissingMameArcadePublisherPlatformPlaylists(mameArcadeFullSetImportTask.Platform);
        }

        if (mameArcadeFullSetImportTask.CreateGenrePlaylists)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageCreatingPlaylists);
            LocalDbWindows.CreateMissingMameArcadeGenrePlaylists(mameArcadeFullSetImportTask.Platform);
        }

        if (mameArcadeFullSetImportTask.CreatePlayerPlaylists)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageCreatingPlaylists);
            LocalDbWindows.CreateMissingMameArcadePlayerPlaylists(mameArcadeFullSetImportTask.Platform);
        }

        // Builds the set of ROM file names without extension for the entries that need a CHD. The
        // set uses the default string comparer, so the membership test below is case-sensitive.
        if (mameArcadeFullSetImportTask.CreateChdPlaylist)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageCreatingPlaylists);
            var chdRequiredSet = mameArcadeFullSetImportTask.MameFiles.Where(m => m.RequiresChd).Select(m => m.FileNameWithoutExtension)
                .ToHashSet();
            var name = "CHD Required";
            var newTitle = "CHD Required";
            var addPlaylist = true;
            // Because name and newTitle are the same text, the first playlist with a matching name
            // is removed and the loop stops before addPlaylist can be cleared. The playlist is
            // then rebuilt from this import's games only. For example, an older "CHD Required"
            // list is dropped and replaced.
            foreach (var p in Root.DataManager.Playlists.Values)
            {
                if (p.Name?.Equals(newTitle, StringComparison.OrdinalIgnoreCase) == true)
                {
                    Root.DataManager.TryRemovePlaylist(p);
                    break;
                }

                if (p.Name?.Equals(name, StringComparison.OrdinalIgnoreCase) == true)
                {
                    addPlaylist = false;
                }
            }

            if (addPlaylist)
            {
                var playlist = new Playlist(name)
                {
                    NestedName = newTitle,
                    IncludeWithPlatforms = false,
                    AutoPopulate = false,
                    IsAutogenerated = true
                };
                // A game joins the list when its ApplicationFileNameWithoutExtension is in the
                // set. Games with a null or blank name are skipped before the lookup.
                foreach (var game in mameArcadeFullSetImportTask.Games)
                {
                    if (!string.IsNullOrWhiteSpace(game is null ? null : game.ApplicationFileNameWithoutExtension) &&
                        chdRequiredSet.Contains(game.ApplicationFileNameWithoutExtension))
                    {
                        playlist.Games.Add(new PlaylistGame(playlist.PlaylistId)
                            { GameFileName = game.FileName, GameId = game.Id, GamePlatform = game.Platform, GameTitle = game.Title, ValtaLorDbId = game.ValtaLorDbId });
                    }
                }
                // Category and parent links are added only when the playlist was newly added. The
                // Parent entry for the "Arcade" category is created only when the category itself
                // was just added, so an existing category does not get a second entry.
                if (Root.DataManager.Playlists.TryAdd(playlist.PlaylistId, playlist))
                {
                    if (!Root.DataManager.PlatformCategories.TryGetValue("Arcade", out var platformCategory))
                    {
                        platformCategory = new PlatformCategory("Arcade" ) { NestedName = "Arcade" };
                        if (Root.DataManager.PlatformCategories.TryAdd(platformCategory.Name, platformCategory))
                        {
                            var parentCategory = new Parent(null, null, "Arcade", null, null, null);
                            Root.DataManager.Parents.TryAdd(parentCategory.Id, parentCategory);
                        }
                    }

                    // Links the new playlist under the "Arcade" category.
                    var newParent = new Parent(null, playlist.PlaylistId, null, null, null, "Arcade");
                    Root.DataManager.Parents.TryAdd(newParent.Id, newParent);
                }
            }
        }

        // Same steps as the CHD playlist above, selecting entries flagged IsVertical instead of
        // RequiresChd.
        if (mameArcadeFullSetImportTask.CreateOrientationPlaylists)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageCreatingPlaylists);
            var rotatedSet = mameArcadeFullSetImportTask.MameFiles.Where(m => m.IsVertical).Select(m => m.FileNameWithoutExtension)
                .ToHashSet();
            var name = "Vertically Oriented Games";
            var newTitle = "Vertically Oriented Games";
            var addPlaylist = true;
            foreach (var p in Root.DataManager.Playlists.Values)
            {
                if (p.Name?.Equals(newTitle, StringComparison.OrdinalIgnoreCase) == true)
                {
                    Root.DataManager.TryRemovePlaylist(p);
                    break;
                }

                if (p.Name?.Equals(name, StringComparison.OrdinalIgnoreCase) == true)
                {
                    addPlaylist = false;
                }
            }

            if (addPlaylist)
            {
                var playlist = new Playlist(name)
                {
                    NestedName = newTitle,
                    IncludeWithPlatforms = false,
                    AutoPopulate = false,
                    IsAutogenerated = true
                };
                foreach (var game in mameArcadeFullSetImportTask.Games)
                {
                    if (!String.IsNullOrWhiteSpace(game?.ApplicationFileNameWithoutExtension) &&
                        rotatedSet.Contains(game.ApplicationFileNameWithoutExtension))
                    {
                        playlist.Games.Add(new PlaylistGame(playlist.PlaylistId)
                            { GameFileName = game.FileName, GameId = game.Id, GamePlatform = game.Platform, GameTitle = game.Title, ValtaLorDbId = game.ValtaLorDbId});
                    }
                }
                if (Root.DataManager.Playlists.TryAdd(playlist.PlaylistId, playlist))
                {
                    if (!Root.DataManager.PlatformCategories.TryGetValue("Arcade", out var platformCategory))
                    {
                        platformCategory = new PlatformCategory("Arcade") { NestedName = "Arcade" };
                        if (Root.DataManager.PlatformCategories.TryAdd(platformCategory.Name, platformCategory))
                        {
                            var parentCategory = new Parent(null, null, "Arcade", null, null, null);
                            Root.DataManager.Parents.TryAdd(parentCategory.Id, parentCategory);
                        }
                    }

                    var newParent = new Parent(null, playlist.PlaylistId, null, null, null, "Arcade");
                    Root.DataManager.Parents.TryAdd(newParent.Id, newParent);
                }
            }
        }
        
        // Syncs, saves and refreshes the sidebar before the success message. The count includes
        // matched existing games that were updated, not only new ones.
        Root.DataManager.SyncCloudData(true, true);
        Root.DataManager.Save(true);
        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
        App.MainViewModel.WorkingViewModel.Hide();
        Threading.PriorityQueue(() =>
        {
            Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia,
                mameArcadeFullSetImportTask.Games.Count.ToString(System.Globalization.CultureInfo.CurrentCulture))), DispatcherPriority.Input);
        });
    }

    /// <summary>
    /// Fills in one additional application on the game for a ROM entry. It reuses an entry already
    /// found for that file path and otherwise creates and attaches a new one, so running the import
    /// again updates entries instead of duplicating them.
    /// </summary>
    private static void AddCloneApplication(object fileObject, int priority, object gameObject,
        object taskObject)
    {
        var file = (MameFileResult)fileObject;
        var game = (Game)gameObject;
        var task = (MameArcadeFullSetImportTask)taskObject;
        var additionalApplication = game.GetAdditionalApplicationFromFileNameWithoutExtension(file.FilePath);
        if (additionalApplication is null)
        {
            additionalApplication = new AdditionalApplication(game.Id);
            game.AdditionalApplications.Add(additionalApplication);
        }

        // Builds the path from the ROM folder and the entry name; for example, folder C:\roms and
        // FilePath sf2ce give C:\roms\sf2ce.zip.
        additionalApplication.ApplicationPath = System.IO.Path.Combine(task.RomFolderPath, file.FilePath + ".zip");
        additionalApplication.UseEmulator = true;
        additionalApplication.EmulatorId = task.EmulatorId;
        additionalApplication.Version = file.Version;
        additionalApplication.Region = file.Region;
        // The label uses the version text, falling back to the file path when the version is
        // blank.
        additionalApplication.Name = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LabelPlayVersion,
            String.IsNullOrWhiteSpace(file.Version) ? file.FilePath : file.Version);
        additionalApplication.Priority = priority;
        additionalApplication.Publisher = file.Publisher;
        additionalApplication.Developer = file.Developer;
        additionalApplication.Status = file.Status;
        additionalApplication.Region = file.Region;
        // Only a year above 1000 that parses as a number sets a date: "1991" gives 1 January 1991,
        // while "199?" or "0" leave ReleaseDate unchanged.
        if (!string.IsNullOrEmpty(file.Year) &&
            int.TryParse(file.Year, out var x)
            && x > 1000)
        {
            additionalApplication.ReleaseDate = new DateTime(x, 1, 1);
        }
    }

    /// <summary>
    /// Matches a game when its own application file name or any additional application's file name
    /// equals fileName, ignoring case. An entry that is not a Game throws on the cast and is
    /// treated as a non-match, so the result is always a Game or null.
    /// </summary>
    private Game? FindExistingGame(IEnumerable<GameBase> games, string fileName)
    {
        var game = games.FirstOrDefault(g =>
        {
            string? fileNameWithoutExtension;
            try
            {
                fileNameWithoutExtension = ((Game)g).ApplicationFileNameWithoutExtension;
            }
            catch
            {
                return false;
            }

            if (fileNameWithoutExtension?.Equals(fileName, StringComparison.OrdinalIgnoreCase) == true)
            {
                return true;
            }

            // A path that makes GetFileNameWithoutExtension throw is treated as a non-match for
            // that application instead of ending the search.
            return g.AdditionalApplications.FirstOrDefault(a =>
            {
                try
                {
                    fileNameWithoutExtension = string.IsNullOrEmpty(a.ApplicationPath)
                        ? null
                        : System.IO.Path.GetFileNameWithoutExtension(a.ApplicationPath);
                }
                catch
                {
                    return false;
                }

                return fileNameWithoutExtension?.Equals(fileName, StringComparison.OrdinalIgnoreCase) == true;
            }) != null;
        });
        return game as Game;
    }

    /// <summary>
    /// Tries the parent entry first, then each clone in list order, and the first match wins; only
    /// when none matches is a new Game created. Either way, the fields below are overwritten from
    /// the ROM entry.
    /// </summary>
    private Game ImportGame(MameFileResult mameFile, MameArcadeFullSetImportTask task,
        ICollection<EmuMoviesSearchResult> emuMoviesResults, IReadOnlyCollection<GameBase> existingGames)
    {
        Game game = this.FindExistingGame(existingGames, mameFile.FilePath);
        if (game is null && mameFile.Clones != null)
        {
            foreach (var clone in mameFile.Clones)
            {
                game = FindExistingGame(existingGames, clone.FilePath);
                if (game != null)
                {
                    break;
                }
            }
        }

        if (game is null)
        {
            // ReleaseDate starts unset, so the year parsing below can fill it in for new games.
            game = new Game
            {
                Publisher = mameFile.Publisher, Developer = mameFile.Developer,
                DateAdded = DateTime.Now, DateModified = DateTime.Now,
                ReleaseDate = default
            };
        }

        // Turns " - " separators into colons; for example, "Street Fighter II - The World Warrior"
        // becomes "Street Fighter II: The World Warrior".
        game.Title = mameFile.Name.Replace(" - ", ": ");
        game.ApplicationPath = System.IO.Path.Combine(task.RomFolderPath, mameFile.FilePath + ".zip");
        game.EmulatorId = task.EmulatorId;
        game.Series = mameFile.Series;
        game.PlayMode = mameFile.PlayMode;
        game.Status = mameFile.Status;
        game.CloneOf = mameFile.CloneOf;
        game.Version = mameFile.Version;
        game.Region = mameFile.Region;
        game.Platform = task.Platform;
        game.GenresString = mameFile.Genre;
        game.Source = mameFile.Source;
        // An existing release date is kept, so only games without one get a date from the ROM
        // year.
        if (!game.ReleaseDate.HasValue
            && !string.IsNullOrEmpty(mameFile.Year)
            && int.TryParse(mameFile.Year, out var x)
            && x > 1000)
        {
            game.ReleaseDate = new DateTime(x, 1, 1);
        }


        // The parent entry is added as its own additional application with priority 1, and clones
        // follow as 2, 3 and so on in list order. With no clone list, no additional applications
        // are touched.
        if (mameFile.Clones != null)
        {
            int priority = 1;
            AddCloneApplication(mameFile, 1, game, task);
            priority = 2;
            foreach (var clone in mameFile.Clones)
            {
                AddCloneApplication(clone, priority, game, task);
                ++priority;
            }
        }

        var controllers = LocalDb.GetMameControllerSupport(mameFile.FileNameWithoutExtension);
        foreach (var controllerSupport in controllers)
        {
            // Controllers are matched by name, ignoring case under invariant culture. An unknown
            // controller is created with a new Guid and added to the shared collection, so later
            // games reuse it.
            var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(c =>
                c.Name.Equals(controllerSupport.Controller, StringComparison.InvariantCultureIgnoreCase));
            if (controller is null)
            {
                controller = new GameController
                {
                    AssociatedPlatforms = string.Empty,
                    Category = controllerSupport.Category!,
                    Id = Guid.NewGuid().ToString(),
                    Name = controllerSupport.Controller
                };
                Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
            }

            // Links the controller only once per game. Required support maps to
            // SupportLevel.Required.Index; any other support is stored with a null level.
            if (!game.Controllers.Any(c => c.ControllerId.Equals(controller.Id)))
            {
                game.Controllers.Add(new GameControllerSupport { ControllerId = controller.Id, GameId = game.Id
                    , SupportLevel = controllerSupport.Required ? SupportLevel.Required.Index : null });
            }
        }

        // Two passes pick a search result. The first accepts a result whose comparing title, or
        // any of its alternate titles, equals the game's comparing title. The second accepts one
        // that contains it. For example, if the game compares as X and a result compares as XY,
        // only the second pass accepts it.
        if (task.SearchLocalDb)
        {
            try
            {
                var localResults = LocalDb.Search(game.Title, game.ApplicationPath, "Arcade");
                if (localResults.Count > 0)
                {
                    LocalDbSearchResult results = null;
                    var title = NamingHelper.GetTitleForComparing(game.Title);
                    foreach (var localResult in localResults)
                    {
                        var equals = NamingHelper.GetTitleForComparing(localResult.Title).Equals(title);
                        if (!equals && localResult is LocalDbSearchResult localDbSearchResult)
                        {
                            foreach (var alt in localDbSearchResult.Game.AlternateTitles)
                            {
                                if (NamingHelper.GetTitleForComparing(alt.Title).Equals(title))
                                {
                                    equals = true;
                                }
                            }
                        }

                        if (equals)
                        {
                            // A matched result of another type throws InvalidCastException here,
                            // and the outer catch records it as a search error for this ROM.
                            results = (LocalDbSearchResult)localResult;
                            break;
                        }
                    }

                    if (results == null)
                    {
                        foreach (var localResult in localResults)
                        {
                            var contains = NamingHelper.GetTitleForComparing(localResult.Title).Contains(title);
                            if (!contains && localResult is LocalDbSearchResult localDbSearchResult)
                            {
                                foreach (var alt in localDbSearchResult.Game.AlternateTitles)
                                {
                                    if (NamingHelper.GetTitleForComparing(alt.Title).Contains(title))
                                    {
                                        contains = true;
                                    }
                                }
                            }

                            if (contains)
                            {
                                results = (LocalDbSearchResult)localResult;
                                break;
                            }
                        }
                    }

                    // Developer, ratings, ValtaLorDbId, notes, Wikipedia fields, release type,
                    // MaxPlayers and video URL are always overwritten from the match. Publisher,
                    // platform, genres, play mode and region are filled only when empty. Platform
                    // was just set from the task, so it is filled only when the task's platform is
                    // empty.
                    if (results != null)
                    {
                        var localResultsResult = results.Game;
                        game.Developer = localResultsResult.Developer;
                        game.Rating = localResultsResult.Esrb;
                        game.CommunityStarRating = localResultsResult.CommunityRating;
                        game.CommunityStarRatingTotalVotes = localResultsResult.CommunityRatingCount;
                        // A real date from the match replaces the one derived from the ROM year;
                        // DateTime.MinValue marks a missing date.
                        if (localResultsResult.ReleaseDate != DateTime.MinValue)
                        {
                            game.ReleaseDate = localResultsResult.ReleaseDate;
                        }

                        if (string.IsNullOrEmpty(game.Publisher))
                        {
                            game.Publisher = localResultsResult.Publisher;
                        }

                        if (string.IsNullOrEmpty(game.Platform))
                        {
                            game.Platform = localResultsResult.Platform;
                        }

                        game.ValtaLorDbId = localResultsResult.ValtaLorDbId;
                        if (string.IsNullOrEmpty(game.GenresString))
                        {
                            foreach (var str in localResultsResult.Genres)
                            {
                                if (!game.Genres.Contains(str))
                                {
                                    game.Genres.Add(str);
                                }
                            }
                        }

                        game.Notes = localResultsResult.Overview;
                        game.WikipediaId = localResultsResult.WikipediaId;
                        game.WikipediaUrl = localResultsResult.WikipediaUrl;
                        game.ReleaseType = localResultsResult.ReleaseType?.Trim() ?? string.Empty;
                        if (string.IsNullOrEmpty(game.PlayMode))
                        {
                            game.PlayMode = localResultsResult.GetPlayModeString();
                        }

                        if (string.IsNullOrEmpty(game.Region))
                        {
                            game.Region = localResultsResult.Region;
                        }

                        // "2" gives 2, while "1-2" or blank text give null.
                        game.MaxPlayers = !string.IsNullOrWhiteSpace(localResultsResult.Players) &&
                                          int.TryParse(localResultsResult.Players.Trim(), out var xx)
                            ? xx
                            : null;
                        game.VideoUrl = localResultsResult.VideoUrl;
                        // An alternate name is added when no existing name equals its trimmed
                        // title, using a case-sensitive comparison. An existing name with a blank
                        // region takes the alternate title's region.
                        if ((localResultsResult.AlternateTitles?.Count ?? 0) > 0)
                        {
                            foreach (var alt in localResultsResult.AlternateTitles)
                            {
                                var name = game.AlternateNames.FirstOrDefault(n => n.Name.Equals(alt.Title.Trim()));
                                if (name is null)
                                {
                                    game.AlternateNames.Add(new AlternateName(game.Id
                                        , alt.Title.Trim()
                                        , alt.Region?.Trim() ?? string.Empty));
                                }
                                else if (string.IsNullOrWhiteSpace(name.Region)
                                         && !string.IsNullOrWhiteSpace(alt.Region))
                                {
                                    name.Region = alt.Region;
                                }
                            }
                        }

                        // An image queue failure is recorded for this ROM and does not stop its
                        // import.
                        try
                        {
                            BulkImageDownloader.Queue(localResultsResult, game, false, null, task.ImageTypesToDownload,
                                null, null, null, null, task.RemoveRoughDuplicates);
                        }
                        catch (Exception ex)
                        {
                            App.MainViewModel.WorkingViewModel.AddError(task.Errors
                                , string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCouldNotDownloadImagesForRomFile, mameFile.FilePath, ex.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.MainViewModel.WorkingViewModel.AddError(task.Errors
                    , string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCouldNotSearchLocalDbForRomFile, mameFile.FilePath, ex.Message));
            }
        }

        if (emuMoviesResults.Count > 0)
        {
            this.DownloadEmuMovies(game, task, emuMoviesResults);
        }

        return game;
    }

    /// <summary>
    /// Metadata refresh, the per-file import, and queueing bezels and media run in that order. Each
    /// step checks the shared Cancelled flag, and a cancellation is recorded on the task for
    /// CompleteImport to handle.
    /// </summary>
    private void ImportGames(MameArcadeFullSetImportTask task)
    {
        if (task.SearchLocalDb)
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
            if (LocalDbWindows.NeedsUpdate)
            {
                try
                {
                    // Progress above 0.98 switches the panel to indeterminate for the final part.
                    // Cancelling the panel also stops the download through the predicate passed
                    // here.
                    LocalDbWindows.DownloadUpdate(progress =>
                    {
                        if (progress > 0.98)
                        {
                            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
                        }
                        else
                        {
                            App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1,
                                Strings.MessageRefreshingLocalMetadata);
                        }
                    }, () => App.MainViewModel.WorkingViewModel.Cancelled, true);
                }
                catch (Exception ex)
                {
                    // A failed update is recorded and the import goes on with the existing
                    // metadata.
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, ex.Message));
                }
            }

            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
                task.Cancelled = true;
                return;
            }

            LocalDb.ForcePopulate();
        }

        if (App.MainViewModel.WorkingViewModel.Cancelled)
        {
            task.Cancelled = true;
        }
        else
        {
            Root.DataManager.Platforms.GetOrAdd(task.Platform, new Platform(task.Platform));
            var current = 0;
            int total = task.MameFiles.Count;
            // Takes a snapshot of this platform's existing games using an exact, case-sensitive
            // platform comparison. Each imported game is added to it, so later entries in the same
            // run can match games created earlier instead of creating duplicates.
            var games =
                Root.DataManager.Games.Values.Where(g =>
                        g?.Platform?.Equals(task.Platform) == true)
                    .ToList();
            foreach (var mameFileResult in task.MameFiles)
            {
                // Incremented before the cancellation check, so progress reads 1 of total for the
                // first file. A cancelled run keeps the games imported so far in task.Games.
                ++current;
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }

                App.MainViewModel.WorkingViewModel.ReportProgress(current, total,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageImporting,
                        Path.GetFileName(mameFileResult.FilePath)));
                try
                {
                    var game = ImportGame(mameFileResult, task,
                        new List<EmuMoviesSearchResult>(),
                        games);
                    if (game != null)
                    {
                        task.Games.Add(game);
                        games.Add(game);
                    }
                }
                catch (Exception ex)
                {
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Strings.ErrorCouldNotImportGameFromRomFile, Path.GetFileName(mameFileResult.FilePath), ex.Message));
                }
            }

            if (!task.Games.IsEmpty)
            {
                // Bezels are queued only when at least one game was imported.
                if (task.DownloadSystemBezels || task.DownloadThemeBezels)
                {
                    BulkImageDownloader.QueueBezels(task.Games.ToList(), task.DownloadSystemBezels,
                        task.DownloadThemeBezels, task.PreferThemeBezels);
                }
            }

            if (task.EmuMoviesMediaTypes.Count > 0)
            {
                BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
            }
        }
    }

    /// <summary>
    /// Wizard pages run in list order, and the games list page at the end supplies the task. Once
    /// the dialog is confirmed, the import runs in a queued background step so the UI thread stays
    /// free.
    /// </summary>
    private void ShowImportWizard()
    {
        var wizardViewModelList = new List<WizardPageViewModelBase>()
        {
            new WizardTextPageViewModel(Strings.LabelWelcomeToMameImportWizard, Strings.LabelMameImportWizardWelcomeContentv3, false, true),
            new MameFullSetWizardPlatformSelectViewModel(),
            new MameFullSetWizardRomLocationViewModel(),
            new MameFullSetWizardChooseInstallViewModel(),
            new MameFullSetWizardInstallMameViewModel(),
            new MameFullSetWizardEmulatorViewModel(),
            new MameFullSetWizardHighScoreViewModel(),
            new MameFullSetWizardMetadataOptionsViewModel(),
            new ImportWizardImageTypesViewModel(ImportMameArcadeFullSetMenuAction.GetImageTypeSelections()),
            new ImportWizardEmuMoviesViewModel(),
            new BezelProjectWizardPageViewModel(),
            new MameFullSetWizardFilterViewModel(),
            new MameFullSetWizardInputFilterViewModel(),
            new MameFullSetWizardParseViewModel(),
            new MameFullSetWizardGamesListViewModel()
        };

        var wizard = new WizardViewModel(Strings.LabelImportMameArcadeFullSetWizard
            , new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/WpfResources/Mame.ico"))
            , System.Windows.ResizeMode.CanResizeWithGrip
            , wizardViewModelList);
        Threading.Invoke(() =>
        {
            // A cancelled or closed dialog returns false or null, and nothing is imported.
            if (!new Caliburn.Micro.WindowManager().ShowDialog(wizard).GetValueOrDefault())
                return;
            if (BulkImageDownloader.ProcessingQueue)
            {
                BulkImageDownloader.StopProcessingQueue();
                App.MainViewModel.WorkingViewModel.Hide();
            }
            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
            Threading.Queue(() =>
            {
                Thread.Sleep(100);
                var task = wizard.GetPage<MameFullSetWizardGamesListViewModel>()?.GetTask();
                if (task != null)
                {
                    try
                    {
                        ImportGames(task);
                    }
                    catch (Exception ex)
                    {
                        Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(
                            System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, ex.Message)), DispatcherPriority.Input);
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        ImageDownloaderHelp.ProcessQueue();
                        return;
                    }

                    Thread.Sleep(100);
                    ImportMameArcadeFullSetMenuAction.CompleteImport(task);
                    // Image downloads start only when the import left queued work behind.
                    if (!BulkImageDownloader.RequiresProcessing)
                        return;
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                    ImageDownloaderHelp.ProcessQueue();
                }
            });
        }, DispatcherPriority.Input);
    }

    /// <summary>
    /// Builds the image type choices for the wizard with their preselected state, in the order
    /// ImageTypes.GetList returns them. Integration image types are left out, and the theme video
    /// option is added last with its default taken from settings.
    /// </summary>
    private static KeyValuePair<string, bool>[] GetImageTypeSelections()
    {
        var keyValuePairList = new List<KeyValuePair<string, bool>>();
        foreach (var imageType in ImageTypes.GetList())
        {
            if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
            {
                keyValuePairList.Add(new KeyValuePair<string, bool>(imageType,
                    Root.DataManager.ShouldSelectImageType(imageType)));
            }
        }
        keyValuePairList.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo,
            Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
        return keyValuePairList.ToArray();
    }
}
