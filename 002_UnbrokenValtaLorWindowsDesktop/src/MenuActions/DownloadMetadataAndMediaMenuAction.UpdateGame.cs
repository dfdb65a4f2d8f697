/*
 * Updates one game's metadata and media as one step of a bulk download task. It copies play
 * statistics from owned Steam and GOG data, then fills fields from a custom-platform file lookup
 * and the local game database. After that it fills fields from Steam, Uplay, GOG, Epic Games,
 * Amazon and Origin data, where a field is mostly written only when it is blank, when the task
 * redownloads metadata, or when the task prioritizes that source over a local database match.
 * Image URLs are gathered into three URL-to-type maps and queued with BulkImageDownloader at the
 * end. The task carries state shared across games: the cached Epic library, the error list and the
 * renamed-games record.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Gog.Models;
using Unbroken.ValtaLor.Windows.Integrations.Uplay;
using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;
using Unbroken.ValtaLor.Windows.Processes;
using static Unbroken.ValtaLor.Windows.Integrations.Steam;
using Unbroken.ValtaLor.Properties;

// ReSharper disable LocalizableElement
// ReSharper disable EmptyGeneralCatchClause
// ReSharper disable CatchAllClause

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// amazonGames is the only lookup table checked for null before use; eaGames,
        /// ownedSteamGames, ownedGogGames and emuMoviesSearchResults must be non-null whenever they
        /// are reached. isCustomPlatform enables the application-path lookup below, and
        /// searchPlatform is passed only to the local-database media queue.
        /// </summary>
        private static void UpdateGameMetadataAndMedia(Game game, DownloadMetadataTask task, ICollection<EmuMoviesSearchResult> emuMoviesSearchResults, string searchPlatform,
            bool isCustomPlatform, IReadOnlyDictionary<string, EaGame> eaGames, IReadOnlyDictionary<string, AmazonGame> amazonGames,
            IReadOnlyDictionary<int, OwnedSteamGameData> ownedSteamGames, IReadOnlyDictionary<string, Unbroken.ValtaLor.Windows.Integrations.Gog.Gog.GameData> ownedGogGames)
        {
            // In UnmatchedGamesOnly mode a game that already carries a ValtaLorDbId is left as it
            // is, so no metadata, play statistics or media change for it.
            if (task.DownloadMode == DownloadMode.UnmatchedGamesOnly && game.ValtaLorDbId != null)
            {
                return;
            }

            // Holds the image type names recorded for the game if its title changes. It starts
            // empty and is replaced by the set BulkImageDownloader.Queue returns when a local
            // database game is matched.
            var renamedGame = new HashSet<string>();
            // Title before any source can rename the game; it is compared with the final title to
            // decide whether a rename is recorded on the task.
            var origGameTitle = game.Title;

            // Parsed Steam app id, set only when the id text parses as an int; when set, the local
            // database is searched by Steam id instead of by title.
            int? steamAppKey = null;

            // steamgameid keeps the raw id text even when parsing fails, and the later Steam
            // metadata and image steps test that text, not steamAppKey, so they can still run for
            // an id that did not parse.
            if (game.HasSteamAppId(out string steamgameid, false) && int.TryParse(steamgameid, out int parsedSteamAppId))
            {
                steamAppKey = parsedSteamAppId;
                if (ownedSteamGames.TryGetValue(parsedSteamAppId, out OwnedSteamGameData ownedSteamGameData))
                {
                    // Play time from owned Steam data is multiplied by 60 before storing, so 90
                    // becomes 5400. Last played date and the achievements flag are copied
                    // unchanged and overwrite the game's values in every download mode.
                    game.PlayTime = ownedSteamGameData.PlayTime * 60;
                    game.LastPlayedDate = ownedSteamGameData.LastPlayed;
                    game.HasSteamAchievements = ownedSteamGameData.HasAchievements;
                }
            }

            if (game?.AdditionalApplications != null)
            {
                // Each additional application with its own Steam app id gets play time and last
                // played date the same way, scaled by 60; the achievements flag it finds is
                // written onto the parent game.
                foreach (var addApp in game.AdditionalApplications.Cast<AdditionalApplication>())
                {
                    if (addApp.SteamAppId != null)
                    {
                        if (ownedSteamGames.TryGetValue(addApp.SteamAppId.Value, out OwnedSteamGameData ownedSteamGameData))
                        {
                            addApp.PlayTime = ownedSteamGameData.PlayTime * 60;
                            addApp.LastPlayed = ownedSteamGameData.LastPlayed;
                            game.HasSteamAchievements = ownedSteamGameData.HasAchievements;
                        }
                    }
                }
            }


            // The Epic library is fetched once and cached on the task, so later games in the same
            // run reuse it; if the fetch yields null it is tried again for the next game.
            // SkipEpicGames turns off both the fetch and the lookup.
            EpicGame epicGame = null;
            if (task.EpicGamesLibrary == null && !task.SkipEpicGames)
            {
                task.EpicGamesLibrary = Epic.GetLibraryDictionary();
            }
            if (task.EpicGamesLibrary != null && !task.SkipEpicGames)
            {
                if (game.HasEpicGamesId(out string epicGamesId) && task.EpicGamesLibrary.ContainsKey(epicGamesId))
                {
                    // epicGame is resolved here so the local-database media queue can receive it;
                    // the Epic section further down looks the entry up again.
                    epicGame = task.EpicGamesLibrary[epicGamesId];
                }
            }

            AmazonGame amazonGame = null;
            string amazonGameId = null;
            // With a null amazonGames table, or no Amazon id on the game, amazonGame stays null
            // and no Amazon media is gathered.
            if (amazonGames != null && game.HasAmazonGamesId(ref amazonGameId, true) && amazonGames.ContainsKey(amazonGameId))
            {
                amazonGame = amazonGames[amazonGameId];
            }

            var isMatched = false;

            // For custom platforms the application path is looked up with
            // LocalDb.GetMameFileResult. A hit sets isMatched, which later keeps the local
            // database from replacing the title and fields wholesale on a redownload.
            if (isCustomPlatform && !string.IsNullOrEmpty(game.ApplicationPath))
            {
                var local = LocalDb.GetMameFileResult(game.ApplicationPath);
                if (local != null)
                {
                    isMatched = true;
                    // Each field takes the looked-up value when redownloading or when the game's
                    // value is null, empty or whitespace; otherwise the existing value is kept.
                    game.Series = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Series) ? local.Series : game.Series;
                    game.PlayMode = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.PlayMode) ? local.PlayMode : game.PlayMode;
                    game.Status = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Status) ? local.Status : game.Status;
                    game.CloneOf = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.CloneOf) ? local.CloneOf : game.CloneOf;
                    game.Version = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Version) ? local.Version : game.Version;
                    game.Region = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Region) ? local.Region : game.Region;
                    game.GenresString = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.GenresString) ? local.Genre : game.GenresString;
                    game.Source = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Source) ? local.Source : game.Source;
                    game.Publisher = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Publisher) ? local.Publisher : game.Publisher;
                    game.Developer = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.Developer) ? local.Developer : game.Developer;
                    // Release date is set only when the game has none or the task redownloads, and
                    // then only from usable year text.
                    if ((game.ReleaseDate == null || task.DownloadMode == DownloadMode.RedownloadMetadata))
                    {
                        if (!string.IsNullOrEmpty(local.Year))
                        {
                            if (int.TryParse(local.Year, out int iyear))
                            {
                                // Year text becomes January 1 of that year only when it parses and
                                // exceeds 1000: "1994" gives 1 Jan 1994, while "0", "99" or
                                // non-numeric text leave ReleaseDate unchanged.
                                if (iyear > 1000)
                                {
                                    game.ReleaseDate = new DateTime(iyear, 1, 1);
                                }
                            }

                        }
                    }
                }
            }

            // Set once a local database game is found. Later store sections then skip their image
            // gathering and write metadata only when their own Prioritize flag is set.
            var localDb = false;
            // True when no Clear Logo file exists right after the local database step. Later clear
            // logo checks OR it in, so once true, store logos are queued regardless of the file
            // count seen at that later point.
            var removeCorrupt = false;
            // Records that the local database step already deleted Clear Logo files on a
            // redownload, so the store sections do not delete them a second time.
            var clearLogo = false;

            #region Local Database

            if (task.SearchLocalDb)
            {
                // Any exception in this region is reported to task.Errors for this game, and
                // processing continues with the other sources, keeping whatever fields were
                // already set.
                try
                {
                    LocalDbSearchResultGame localGame = null;
                    // A stored database id that no longer resolves is cleared, so a title search
                    // runs for this game and the later id assignment can replace it.
                    if (game.ValtaLorDbId != null && LocalDb.GetGameById(game.ValtaLorDbId.Value) == null)
                    {
                        game.ValtaLorDbId = null;
                    }

                    // Lookup order: a parsed Steam id wins; otherwise a title search runs when no
                    // database id is stored; otherwise the stored id is fetched directly.
                    if (steamAppKey != null)
                    {
                        // Only the first Steam id result is used, and only when it is a
                        // LocalDbSearchResult; any other result type leaves localGame null.
                        localGame = (LocalDb.SearchBySteamAppId(steamAppKey.Value, game.Title).FirstOrDefault() as LocalDbSearchResult)?.Game;
                    }
                    else if (game.ValtaLorDbId == null)
                    {
                        // The platform filter is passed as null when the game has no platform,
                        // which widens the search to all platforms.
                        var results = LocalDb.Search(game.Title, game.ApplicationPath, string.IsNullOrEmpty(game.Platform) ? null : game.Platform, null, false, false);
                        if (results.Count > 0)
                        {
                            // Two passes over the results. The first requires exact equality of
                            // comparison titles, and the second accepts containment. Each pass
                            // checks a result's own title and then its alternate titles, and the
                            // first hit wins. For example, comparison titles "abc" and "abcdef"
                            // fail the first pass and match in the second.
                            var comparableTitle = NamingHelper.GetTitleForComparing(game.Title);
                            foreach (var result in results)
                            {
                                var found = NamingHelper.GetTitleForComparing(result.Title).Equals(comparableTitle);
                                // Alternate titles are checked only for LocalDbSearchResult
                                // entries.
                                if (!found && result is LocalDbSearchResult localResult)
                                {
                                    foreach (var alternateTitle in localResult.Game.AlternateTitles)
                                    {
                                        if (NamingHelper.GetTitleForComparing(alternateTitle.Title).Equals(comparableTitle))
                                            found = true;
                                    }
                                }
                                if (found)
                                {
                                    // Stopping at the first exact match keeps result order
                                    // significant when several entries share the comparison title.
                                    localGame = ((LocalDbSearchResult)result).Game;
                                    break;
                                }
                            }

                            if (localGame == null)
                            {
                                // Fallback pass, run only when no exact match was found: the
                                // game's comparison title only needs to appear inside a result
                                // title or one of its alternate titles.
                                foreach (var result in results)
                                {
                                    var found = NamingHelper.GetTitleForComparing(result.Title).Contains(comparableTitle);
                                    if (!found && result is LocalDbSearchResult localResult)
                                    {
                                        foreach (var alternateTitle in localResult.Game.AlternateTitles)
                                        {
                                            if (NamingHelper.GetTitleForComparing(alternateTitle.Title).Contains(comparableTitle))
                                                found = true;
                                        }
                                    }
                                    if (found)
                                    {
                                        localGame = ((LocalDbSearchResult)result).Game;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The stored id still resolves at this point, since ids that did not
                        // resolve were cleared above.
                        localGame = LocalDb.GetGameById(game.ValtaLorDbId.Value);
                    }

                    if (localGame != null)
                    {
                        // overwrite holds only when redownloading and the custom-platform file
                        // lookup did not match. It lets database values replace non-empty fields
                        // and enables the alternate-title selection below.
                        var overwrite = !isMatched && task.DownloadMode == DownloadMode.RedownloadMetadata;
                        game.Developer = overwrite || string.IsNullOrEmpty(game.Developer) ? localGame.Developer : game.Developer;
                        game.Rating = overwrite || string.IsNullOrEmpty(game.Rating) ? localGame.Esrb : game.Rating;
                        // A database date equal to DateTime.MinValue means no date and is stored
                        // as null, so a redownload can clear an existing date.
                        game.ReleaseDate = overwrite || game.ReleaseDate == null
                            ? (localGame.ReleaseDate != DateTime.MinValue ? localGame.ReleaseDate : (DateTime?)null)
                            : game.ReleaseDate;
                        game.Publisher = overwrite || string.IsNullOrEmpty(game.Publisher) ? localGame.Publisher : game.Publisher;
                        game.Notes = overwrite || string.IsNullOrEmpty(game.Notes) ? localGame.Overview : game.Notes;
                        game.PlayMode = overwrite || string.IsNullOrEmpty(game.PlayMode) ? localGame.GetPlayModeString() : game.PlayMode;
                        // Community rating and vote count are copied in every mode, whatever the
                        // game already holds.
                        game.CommunityStarRating = localGame.CommunityRating;
                        game.CommunityStarRatingTotalVotes = localGame.CommunityRatingCount;
                        // Max players is set only from a trimmed integer string, when
                        // redownloading or when the game has none: " 4 " becomes 4, while "1-4"
                        // fails to parse and leaves the value as it is.
                        if ((task.DownloadMode == DownloadMode.RedownloadMetadata || game.MaxPlayers == null)
                            && !string.IsNullOrWhiteSpace(localGame.Players) && int.TryParse(localGame.Players.Trim(), out int maxPlayers))
                        {
                            game.MaxPlayers = maxPlayers;
                        }
                        // Platform is only filled when empty, never replaced.
                        if (string.IsNullOrEmpty(game.Platform))
                        {
                            game.Platform = localGame.Platform;
                        }
                        // The database id is replaced on every redownload, even when the file
                        // lookup matched; in other modes it is only filled.
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata || game.ValtaLorDbId == null)
                        {
                            game.ValtaLorDbId = localGame.ValtaLorDbId;
                        }
                        // Genres are drained item by item and refilled from the database, either
                        // when the game has none or when overwriting.
                        if (game.Genres.Count == 0 || overwrite)
                        {
                            while (game.Genres.Count > 0)
                            {
                                game.Genres.Take();
                            }
                            foreach (var genre in localGame.Genres)
                            {
                                game.Genres.Add(genre);
                            }
                        }
                        // Video and Wikipedia URLs are replaced on redownload or filled when
                        // blank; unlike most fields above, they do not depend on the file lookup.
                        game.VideoUrl = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.VideoUrl) ? localGame.VideoUrl : game.VideoUrl;
                        // The existing Wikipedia id is kept only outside redownload mode and only
                        // when it is set; otherwise the database id is taken, even if it is null.
                        game.WikipediaId = task.DownloadMode != DownloadMode.RedownloadMetadata && game.WikipediaId != null ? game.WikipediaId : localGame.WikipediaId;
                        game.WikipediaUrl = task.DownloadMode == DownloadMode.RedownloadMetadata || string.IsNullOrWhiteSpace(game.WikipediaUrl) ? localGame.WikipediaUrl : game.WikipediaUrl;
                        // Release type is trimmed, and a missing database value becomes an empty
                        // string rather than null.
                        game.ReleaseType = task.DownloadMode != DownloadMode.RedownloadMetadata && !string.IsNullOrWhiteSpace(game.ReleaseType)
                            ? game.ReleaseType
                            : localGame.ReleaseType?.Trim() ?? string.Empty;

                        // Alternate names are rebuilt from the database only when it has some. The
                        // collection is emptied first, titles are trimmed, a repeated title is not
                        // added twice, and a blank region on the earlier entry is filled from the
                        // repeat.
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata || game.AlternateNames.Count == 0)
                        {
                            if (localGame?.AlternateTitles?.Count > 0)
                            {
                                while (game.AlternateNames.TryTake(out _))
                                {
                                }
                                foreach (var alternateTitle in localGame.AlternateTitles)
                                {
                                    var existing = game.AlternateNames.FirstOrDefault(e => e.Name == alternateTitle.Title.Trim());
                                    if (existing == null)
                                    {
                                        game.AlternateNames.Add(new AlternateName(game.Id, alternateTitle.Title.Trim(), alternateTitle.Region.Trim()));
                                    }
                                    else if (string.IsNullOrWhiteSpace(existing.Region))
                                    {
                                        existing.Region = alternateTitle.Region.Trim();
                                    }
                                }
                            }
                        }

                        // When overwriting, a title is chosen from the database's alternate titles
                        // using the application path. The current alternate names are moved into a
                        // local list while this runs and merged back at the end.
                        LocalDbSearchResultGameAlternateTitle matchedTitle = null;
                        if (overwrite && localGame?.AlternateTitles?.Count > 0)
                        {
                            var alternateNames = new List<AlternateName>();
                            while (game.AlternateNames.TryTake(out AlternateName alternateName))
                            {
                                alternateNames.Add(alternateName);
                            }

                            // The platform's ScrapeAs value, when the platform is known, is used
                            // for title extraction; otherwise the platform name itself is used.
                            var platform = Root.DataManager.Platforms.TryGetValue(game.Platform, out var foundPlatform) ? foundPlatform : null;
                            var fileTitle = !string.IsNullOrWhiteSpace(game.ApplicationPath)
                                ? NamingHelper.GetTitleFromFileName(game.ApplicationPath, null, platform?.ScrapeAs ?? game.Platform, false)
                                : string.Empty;
                            var fileRegion = !string.IsNullOrWhiteSpace(game.ApplicationPath)
                                ? NamingHelper.GetRegionFromFileName(game.ApplicationPath) ?? string.Empty
                                : string.Empty;

                            // First choice is an alternate title equal, ignoring case, to the
                            // title derived from the file name; second choice is the first
                            // alternate title whose region equals the region derived from the file
                            // name.
                            matchedTitle = !string.IsNullOrWhiteSpace(fileTitle)
                                ? localGame.AlternateTitles.FirstOrDefault(e => e.Title.Trim().Equals(fileTitle, StringComparison.OrdinalIgnoreCase))
                                : null;
                            if (matchedTitle == null)
                            {
                                matchedTitle = !string.IsNullOrWhiteSpace(fileRegion)
                                    ? localGame.AlternateTitles.FirstOrDefault(e => e.Region.Trim().Equals(fileRegion, StringComparison.OrdinalIgnoreCase))
                                    : null;
                            }

                            // A matched alternate title becomes the game title. Every alternate
                            // name equal to it is removed, the database main title is added as an
                            // alternate if missing, and an existing region is kept (trimmed) in
                            // preference to the matched one.
                            if (matchedTitle != null)
                            {
                                var duplicate = alternateNames.FirstOrDefault(e => e.Name == matchedTitle.Title.Trim());
                                // Removal repeats because the list can hold the same name more
                                // than once.
                                while (duplicate != null)
                                {
                                    alternateNames.Remove(duplicate);
                                    duplicate = alternateNames.FirstOrDefault(e => e.Name == matchedTitle.Title.Trim());
                                }
                                if (!alternateNames.Any(e => e.Name == localGame.Title?.Trim()))
                                {
                                    alternateNames.Add(new AlternateName(game.Id, localGame.Title?.Trim() ?? string.Empty, string.Empty));
                                }
                                game.Region = !string.IsNullOrWhiteSpace(game.Region) ? game.Region.Trim() : matchedTitle.Region.Trim();
                                game.Title = matchedTitle.Title.Trim();
                            }

                            // Without a file-based match, and only if the title differs from
                            // FileNameTitle, the configured regions are tried in order up to the
                            // first "North America" or "United States" entry. The first alternate
                            // name in one of those earlier regions becomes the title. With regions
                            // Europe, North America and Japan, only Europe is tried.
                            if (matchedTitle == null && !game.Title.Equals(game.FileNameTitle))
                            {
                                foreach (var region in Root.DataManager.Settings.Regions)
                                {
                                    if (region == "North America" || region == "United States")
                                        break;
                                    var regionName = alternateNames.FirstOrDefault(e => e.Region == region);
                                    if (regionName != null)
                                    {
                                        alternateNames.Remove(regionName);
                                        // The database main title takes the place of the promoted
                                        // regional name in the alternate list.
                                        alternateNames.Add(new AlternateName(game.Id, localGame.Title?.Trim() ?? string.Empty, string.Empty));
                                        game.Region = !string.IsNullOrWhiteSpace(game.Region) ? game.Region : regionName.Region ?? string.Empty;
                                        game.Title = regionName.Name.Trim();
                                        break;
                                    }
                                }
                            }

                            // Names are merged back without duplicates; an existing entry with a
                            // blank region takes the region of the incoming one.
                            foreach (var alternateName in alternateNames)
                            {
                                var existing = game.AlternateNames.FirstOrDefault(e => e.Name == alternateName.Name);
                                if (existing == null)
                                {
                                    game.AlternateNames.Add(alternateName);
                                }
                                else if (string.IsNullOrWhiteSpace(existing.Region) && !string.IsNullOrWhiteSpace(alternateName.Region))
                                {
                                    existing.Region = alternateName.Region;
                                }
                            }
                        }

                        // The database main title replaces the game title only on redownload, when
                        // no alternate title was chosen and the file lookup did not match.
                        game.Title = matchedTitle != null || isMatched || task.DownloadMode != DownloadMode.RedownloadMetadata ? game.Title : localGame.Title;
                        // && binds tighter than ||, so the database region is used when
                        // overwriting without a matched title, or when the region is empty. A
                        // region read from the file name then takes precedence in the same cases.
                        game.Region = matchedTitle == null && overwrite || string.IsNullOrEmpty(game.Region) ? localGame.Region : game.Region;
                        if (overwrite || string.IsNullOrEmpty(game.Region))
                        {
                            var fileRegion = NamingHelper.GetRegionFromFileName(game.ApplicationPath);
                            if (!string.IsNullOrEmpty(fileRegion))
                            {
                                game.Region = fileRegion;
                            }
                        }

                        // Set only after all field updates above succeed, since an exception
                        // before this point skips it.
                        localDb = true;

                        // On redownload, each requested image type except those starting with
                        // "Origin " is cleared from disk before queueing.
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            foreach (var imagetotype in task.ImageTypesToDownload)
                            {
                                if (imagetotype.StartsWith("Origin "))
                                    continue; // Skip origin images as they are downloaded from Origin API
                                if (imagetotype == "Clear Logo")
                                    clearLogo = true;
                                // Paths for every region are removed, not only the game's current
                                // region.
                                var paths = game.GetImageFilePathsForAllRegions(imagetotype);
                                foreach (var path in paths)
                                {
                                    try
                                    {
#pragma warning disable CA1416 // Validate platform compatibility
                                        File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed deletion is published as an ignored exception,
                                        // and the loop continues with the next path.
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                            }
                        }
                        // Evaluated after the deletions above, so on a redownload that requested
                        // Clear Logo this is true, as it is whenever no logo file existed.
                        removeCorrupt = game.GetImageFilePathsForAllRegions("Clear Logo").Length == 0;

                        try
                        {
                            EaGame eaGame = null;
                            // When the game's Origin id is known, existing files of every
                            // requested "Origin " type are deleted in every download mode, and the
                            // EA entry is passed to the queue; otherwise eaGame stays null.
                            if (game.HasOriginAppId(out string originGameId) && eaGames.TryGetValue(originGameId, out eaGame))
                            {
                                foreach (var imageType in task.ImageTypesToDownload.Where(e =>
                                    e.StartsWith("Origin ")
                                ))
                                {
                                    var paths = game.GetImageFilePathsForAllRegions(imageType);
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                            }
                            // Queues media for the matched database game together with the Steam
                            // id, Epic, EA and Amazon entries, and keeps the returned set of type
                            // names for the rename record.
                            renamedGame = BulkImageDownloader.Queue(localGame, game, task.DownloadMode == DownloadMode.RedownloadMetadata, steamgameid, task.ImageTypesToDownload, searchPlatform, epicGame, eaGame, amazonGame, task.RemoveRoughDuplicates, false, task.MediaLimit);
                        }
                        catch (Exception ex)
                        {
                            // Media failures are reported with their own message, and the
                            // controller step below still runs.
                            App.MainViewModel.WorkingViewModel.AddError(task.Errors, String.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotDownloadImages, game.Title, ex.Message));
                        }
                    }

                    // Controller support runs whenever the local database is searched, even
                    // without a matched game. It looks up by application file name without
                    // extension first, then by platform and title, adding results for the
                    // platform's ScrapeAs name too.
                    if (task.DownloadMode == DownloadMode.RedownloadMetadata || game.Controllers.Count == 0)
                    {
                        var local = LocalDb.GetMameControllerSupport(Path.GetFileNameWithoutExtension(game.ApplicationPath));
                        if (local.Count == 0)
                        {
                            local = LocalDb.GetGameControllerSupport(game.Platform, game.Title);
                            var scrapeAs = Root.DataManager.Platforms.Values.FirstOrDefault(e => e.Name == game.Platform)?.ScrapeAs;
                            if (!String.IsNullOrWhiteSpace(scrapeAs))
                            {
                                local.AddRange(LocalDb.GetGameControllerSupport(scrapeAs, game.Title));
                            }
                        }
                        // When anything is found, the game's controller list is reset and rebuilt
                        // from the lookup results.
                        if (local.Count > 0)
                        {
                            game.UpdateControllerSupport(new GameControllerSupport[0]);
                            foreach (var support in local)
                            {
                                // A controller missing from the global list, matched by category
                                // and name, is created with a new id and registered so later games
                                // reuse it.
                                var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(e => e.Category == support.Category && e.Name == support.Controller);
                                if (controller == null)
                                {
                                    controller = new GameController { AssociatedPlatforms = string.Empty, Category = support.Category, Id = Guid.NewGuid().ToString(), Name = support.Controller };
                                    Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                                }
                                if (!game.Controllers.Any(e => e.ControllerId == controller.Id))
                                {
                                    // Each controller is added once per game; required support
                                    // maps to SupportLevel.Required, and anything else gets no
                                    // level.
                                    game.Controllers.Add(new GameControllerSupport { ControllerId = controller.Id, GameId = game.Id, SupportLevel = support.Required ? SupportLevel.Required.Index : null });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message includes the game title and the exception text, and the game
                    // keeps any changes made before the failure.
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors, String.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotSearchLocalDb, game.Title, ex.Message));
                }
            }

            #endregion

            // && binds tighter than ||, so the file-name region is applied on an unmatched
            // redownload or when the game still has no region. An empty result leaves the region
            // alone.
            if (task.DownloadMode == DownloadMode.RedownloadMetadata && !isMatched || string.IsNullOrEmpty(game.Region))
            {
                var cRegion = NamingHelper.GetRegionFromFileName(game.ApplicationPath);
                if (!string.IsNullOrEmpty(cRegion))
                {
                    game.Region = cRegion;
                }
            }

            #region Emu Movies

            // EmuMovies media is downloaded only when the caller supplied at least one result.
            if (emuMoviesSearchResults.Count > 0)
            {
                WorkingMenuActionBase.DownloadEmuMovies(game, task, emuMoviesSearchResults);
            }

            #endregion

            #region Steam

            // The Steam trailer lookup runs only when the task asks for it, independent of the
            // game's Steam id.
            if (task.DownloadSteamTrailerVideo)
            {
                SearchSteam(game);
            }

            // List of URLs to avoid downloading twice from different sources
            var urlToImageTypes = new Dictionary<string, string>();
            // The Steam section runs whenever raw id text exists, even when it did not parse as an
            // int. Only a response with Success set is used.
            if (!string.IsNullOrWhiteSpace(steamgameid))
            {
                var steamGame = SteamGame.GetBySteamId(steamgameid);

                if (steamGame != null && steamGame.Success)
                {
                    // Each Steam field follows the same gate: the response must have a value, the
                    // game field must be blank or the task must be redownloading, and either no
                    // local database game was matched or PrioritizeSteamMetadata is set. Several
                    // developers or publishers are joined with ";".
                    if (steamGame.Data?.Developers?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.Developer) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeSteamMetadata == true)
                                game.Developer = String.Join(";", steamGame.Data.Developers);
                        }
                    }
                    if (steamGame.Data?.Publishers?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.Publisher) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeSteamMetadata == true)
                                game.Publisher = String.Join(";", steamGame.Data.Publishers);
                        }
                    }
                    if (steamGame.Data?.Genres?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.GenresString) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeSteamMetadata == true)
                                game.GenresString = String.Join(";", steamGame.Data.Genres.Where(e => !e.Description.Contains("Gamepad")).Select(e => e.Description));
                        }
                    }
                    // Release type is derived even when Steam lists no genres: "Early Access" only
                    // when a genre description equals it exactly, otherwise "Released".
                    if (String.IsNullOrWhiteSpace(game.ReleaseType) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeSteamMetadata == true)
                            game.ReleaseType = steamGame.Data?.Genres?.Any(e => e.Description == "Early Access") == true ? "Early Access" : "Released";
                    }
                    if (!String.IsNullOrWhiteSpace(steamGame.Data?.ShortDescription))
                    {
                        if (String.IsNullOrWhiteSpace(game.Notes) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeSteamMetadata == true)
                                game.Notes = steamGame.Data.ShortDescription.StripHTML();
                        }
                    }
                    // Release date text is parsed with DateTime.TryParse under the current
                    // culture; unparsable text leaves the date unchanged.
                    if (!String.IsNullOrWhiteSpace(steamGame.Data.Release_date.Date) && DateTime.TryParse(steamGame.Data.Release_date.Date, out DateTime releaseDate))
                    {
                        if (game.ReleaseDate == null || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeSteamMetadata == true)
                                game.ReleaseDate = releaseDate;
                        }
                    }
                    // Controller support comes from Steam categories: a "Steam Controller"
                    // category gives full support, otherwise "Partial Controller Support" gives
                    // partial support. Both reuse a gamepad controller whose name contains "Steam
                    // Controller", or create and register one, and never add it to the game twice.
                    if (game.Controllers.Count == 0 || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (steamGame.Data?.Categories?.Any() == true)
                        {
                            if (steamGame.Data.Categories.Any((SteamGame.IdDescription e) => e.Description.Contains("Steam Controller")))
                            {
                                var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(e => e.Category == GameControllerCategories.Gamepad && e.Name.Contains("Steam Controller"));
                                if (controller == null)
                                {
                                    controller = new GameController { AssociatedPlatforms = string.Empty, Category = GameControllerCategories.Gamepad, Id = Guid.NewGuid().ToString(), Name = "Steam Controller" };
                                    Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                                }
                                if (game.Controllers.All(e => e.ControllerId != controller.Id))
                                {
                                    game.Controllers.Add(new GameControllerSupport { ControllerId = controller.Id, GameId = game.Id, SupportLevel = SupportLevel.FullSupport.Index });
                                }
                            }
                            else if (steamGame.Data.Categories.Any((SteamGame.IdDescription e) => e.Description.Contains("Partial Controller Support")))
                            {
                                var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(e => e.Category == GameControllerCategories.Gamepad && e.Name.Contains("Steam Controller"));
                                if (controller == null)
                                {
                                    controller = new GameController { AssociatedPlatforms = string.Empty, Category = GameControllerCategories.Gamepad, Id = Guid.NewGuid().ToString(), Name = "Steam Controller" };
                                    Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                                }
                                if (game.Controllers.All(e => e.ControllerId != controller.Id))
                                {
                                    game.Controllers.Add(new GameControllerSupport { ControllerId = controller.Id, GameId = game.Id, SupportLevel = SupportLevel.PartialSupport.Index });
                                }
                            }
                        }
                    }

                    // Store images are gathered only when no local database game matched; in the
                    // matched case, media was queued with the local match above.
                    if (!localDb)
                    {
                        // Steam Screenshot
                        if (task.ImageTypesToDownload.Contains("Steam Screenshot"))
                        {
                            if (steamGame?.Data?.Screenshots?.Any() == true)
                            {
                                // Redownload removes existing files of the type first, and URLs
                                // are gathered only if none remain afterwards, so a deletion that
                                // fails keeps the old images and skips the new ones.
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Steam Screenshot");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Steam Screenshot")?.Length ?? 0) == 0)
                                {
                                    foreach (var url in steamGame.Data.Screenshots.Where(e => e.Path_full != null).Select(e => e.Path_full))
                                    {
                                        // The "?t" query part is cut so the same image with
                                        // different query strings maps to one key: "a.jpg?t=123"
                                        // becomes "a.jpg". The first source to add a URL keeps its
                                        // type.
                                        if (url.Contains("?t"))
                                        {
                                            var alturl = url.Substring(0, url.IndexOf("?t", StringComparison.OrdinalIgnoreCase));
                                            if (!urlToImageTypes.ContainsKey(alturl))
                                                urlToImageTypes.TryAdd(alturl, "Steam Screenshot");
                                        }
                                        else if (!urlToImageTypes.ContainsKey(url))
                                            urlToImageTypes.TryAdd(url, "Steam Screenshot");
                                    }
                                }
                            }
                        }

                        // Steam Banner
                        if (task.ImageTypesToDownload.Contains("Steam Banner"))
                        {
                            // The header image follows the same delete-then-check pattern and the
                            // same "?t" trimming as screenshots.
                            if (!string.IsNullOrWhiteSpace(steamGame?.Data?.Header_image))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Steam Banner");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Steam Banner")?.Length ?? 0) == 0)
                                {
                                    if (steamGame.Data.Header_image.Contains("?t"))
                                    {
                                        var alturl = steamGame.Data.Header_image.Substring(0, steamGame.Data.Header_image.IndexOf("?t", StringComparison.Ordinal));
                                        if (!urlToImageTypes.ContainsKey(alturl))
                                            urlToImageTypes.TryAdd(alturl, "Steam Banner");
                                    }
                                    else if (!urlToImageTypes.ContainsKey(steamGame.Data.Header_image))
                                        urlToImageTypes.TryAdd(steamGame.Data.Header_image, "Steam Banner");
                                }
                            }
                        }

                        // Steam Poster
                        if (task.ImageTypesToDownload.Contains("Steam Poster"))
                        {
                            string posterUrl = null;
                            // HasPosterImage fills posterUrl through the ref argument when it
                            // reports a poster.
                            if (SteamGame.HasPosterImage(steamgameid, ref posterUrl))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Steam Poster");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Steam Poster")?.Length ?? 0) == 0)
                                {
                                    if (posterUrl.Contains("?t"))
                                    {
                                        var alturl = posterUrl.Substring(0, posterUrl.IndexOf("?t", StringComparison.Ordinal));
                                        if (!urlToImageTypes.ContainsKey(alturl))
                                            urlToImageTypes.TryAdd(alturl, "Steam Poster");
                                    }
                                    else if (!urlToImageTypes.ContainsKey(posterUrl))
                                        urlToImageTypes.TryAdd(posterUrl, "Steam Poster");
                                }
                            }
                        }

                        // Requested under the Steam clear logo label but stored as the shared
                        // "Clear Logo" type, which the Uplay, Epic and Origin sections also write.
                        if (task.ImageTypesToDownload.Contains(Strings.LabelSteamClearLogo))
                        {
                            string logoUrl = null;
                            if (SteamGame.HasClearLogoImage(steamgameid, ref logoUrl))
                            {
                                // Deletion is skipped when the local database step already cleared
                                // Clear Logo files.
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata && !clearLogo)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Clear Logo");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                // Queued when no Clear Logo file exists or removeCorrupt is set;
                                // the non-short-circuit | evaluates the file lookup in both cases.
                                if ((game.GetImageFilePathsForAllRegions("Clear Logo")?.Length ?? 0) == 0 | removeCorrupt)
                                {
                                    if (logoUrl.Contains("?t"))
                                    {
                                        var alturl = logoUrl.Substring(0, logoUrl.IndexOf("?t", StringComparison.Ordinal));
                                        if (!urlToImageTypes.ContainsKey(alturl))
                                            urlToImageTypes.TryAdd(alturl, "Clear Logo");
                                    }
                                    else if (!urlToImageTypes.ContainsKey(logoUrl))
                                        urlToImageTypes.TryAdd(logoUrl, "Clear Logo");
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region Uplay

            // Uplay contributes images only, and only when no local database game matched.
            var uplayGameId = string.Empty;

            if (!localDb)
            {
                if (game?.HasUplayGameId(out uplayGameId) == true)
                {
                    UplayGame uplayGame = Uplay.GetGameById(uplayGameId);
                    if (uplayGame != null)
                    {

                        // Uplay Background
                        if (task.ImageTypesToDownload.Contains("Uplay Background"))
                        {
                            if (!string.IsNullOrWhiteSpace(uplayGame.BackgroundImageUrl))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Uplay Background");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                // The background URL is gathered only when no background file
                                // remains after the optional redownload deletion.
                                if ((game.GetImageFilePathsForAllRegions("Uplay Background")?.Length ?? 0) == 0)
                                {
                                    // Uplay URLs are added as given, without the "?t" trimming
                                    // used for Steam.
                                    urlToImageTypes.Add(uplayGame.BackgroundImageUrl, "Uplay Background");
                                }
                            }
                        }
                        // Uplay Thumbnail
                        if (task.ImageTypesToDownload.Contains("Uplay Thumbnail"))
                        {
                            if (!string.IsNullOrWhiteSpace(uplayGame.ThumbnailImageUrl))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Uplay Thumbnail");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Uplay Thumbnail")?.Length ?? 0) == 0)
                                {
                                    urlToImageTypes.Add(uplayGame.ThumbnailImageUrl, "Uplay Thumbnail");
                                }
                            }
                        }
                        // Uplay Logo
                        if (task.ImageTypesToDownload.Contains(Strings.LabelUplayUbisoftConnectClearLogo))
                        {
                            if (!string.IsNullOrWhiteSpace(uplayGame.LogoImageUrl))
                            {
                                // The same shared Clear Logo rules as Steam apply: deletion only
                                // when not already cleared, and queueing when no logo exists or
                                // removeCorrupt is set.
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata && !clearLogo)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Clear Logo");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Clear Logo")?.Length ?? 0) == 0 | removeCorrupt)
                                {
                                    urlToImageTypes.Add(uplayGame.LogoImageUrl, "Clear Logo");
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region GOG

            // GOG image URLs go to their own map and are queued in a separate call at the end.
            var sdkImageUrlToTypeMap = new Dictionary<string, string>();

            // GOG metadata and play statistics are read whether or not a local database game
            // matched; only the images depend on that.
            if (game.HasGogAppId(out var gogGameId))
            {
                var gogGame = GogGame.FromGameId(gogGameId);
                if (gogGame != null)
                {
                    // The achievements flag is copied in every mode.
                    game.HasGogAchievements = gogGame.HasAchievements;
                    if (ownedGogGames.TryGetValue(gogGame.Id, out var gogData))
                    {
                        // When this check succeeds, the main game takes the owned GOG statistics;
                        // otherwise each additional application with the same GOG app id does.
                        if (game.HasGogAppId(out _, false))
                        {
                            // Play time is only ever raised: 100 against a GOG value of 250
                            // becomes 250, while a GOG value of 50 leaves 100. It is compared
                            // without the scaling applied to Steam values.
                            if (game.PlayTime < gogData.Playtime)
                            {
                                game.PlayTime = gogData.Playtime;
                            }
                            if (gogData.LastPlayed != null)
                            {
                                // Last played moves only to a later date; a missing game date
                                // always takes the GOG one.
                                if (game.LastPlayedDate == null || game.LastPlayedDate.Value < gogData.LastPlayed.Value)
                                {
                                    game.LastPlayedDate = gogData.LastPlayed.Value;
                                }
                            }
                        }
                        else if (game?.AdditionalApplications != null)
                        {
                            foreach (var addApp in game.AdditionalApplications.Cast<AdditionalApplication>())
                            {
                                if (!string.IsNullOrWhiteSpace(addApp.GogAppId))
                                {
                                    if (addApp.GogAppId == gogData.GogAppId)
                                    {
                                        if (addApp.PlayTime < gogData.Playtime)
                                        {
                                            addApp.PlayTime = gogData.Playtime;
                                        }
                                        if (gogData.LastPlayed != null)
                                        {
                                            if (addApp.LastPlayed == null || addApp.LastPlayed.Value < gogData.LastPlayed.Value)
                                            {
                                                addApp.LastPlayed = gogData.LastPlayed.Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // GOG fields use the same gate as Steam, with PrioritizeGogMetadata in place
                    // of the Steam flag.
                    if (!string.IsNullOrWhiteSpace(gogGame.Description))
                    {
                        if (String.IsNullOrWhiteSpace(game.Notes) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.Notes = gogGame.Description.StripHTML();
                        }

                    }
                    if (gogGame.ReleaseDate != null)
                    {
                        if (game.ReleaseDate == null || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.ReleaseDate = gogGame.ReleaseDate;
                        }
                    }
                    if (gogGame.Publishers?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.Publisher) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.Publisher = String.Join(";", gogGame.Publishers);
                        }
                    }
                    if (gogGame.Developers?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.Developer) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.Developer = String.Join(";", gogGame.Developers);
                        }
                    }
                    // Tags become the genre string, joined with ";".
                    if (gogGame.Tags?.Length > 0)
                    {
                        if (String.IsNullOrWhiteSpace(game.GenresString) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.GenresString = String.Join(";", gogGame.Tags);
                        }
                    }
                    if (!String.IsNullOrWhiteSpace(gogGame.Rating))
                    {
                        if (String.IsNullOrWhiteSpace(game.Rating) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.Rating = gogGame.Rating;
                        }
                    }
                    if (!String.IsNullOrWhiteSpace(gogGame.Series))
                    {
                        if (String.IsNullOrWhiteSpace(game.Series) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            if (!localDb || task?.PrioritizeGogMetadata == true)
                                game.Series = gogGame.Series;
                        }
                    }
                    // A gamepad controller whose name contains "Generic Controller" is reused, or
                    // created and registered when absent; the support entry has no level and is
                    // added to the game once.
                    if (gogGame.HasControllerSupport)
                    {
                        if (game.Controllers.Count == 0 || task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            // We don't know controller type here, but for now assume gamepad if it has support
                            var controller = Root.DataManager.GameControllers.Values.FirstOrDefault(e => e.Category == GameControllerCategories.Gamepad && e.Name.Contains("Generic Controller"));
                            if (controller == null)
                            {
                                controller = new GameController { AssociatedPlatforms = string.Empty, Category = GameControllerCategories.Gamepad, Id = Guid.NewGuid().ToString(), Name = "Generic Controller" };
                                Root.DataManager.GameControllers.TryAdd(controller.Id, controller);
                            }
                            if (game.Controllers.All(e => e.ControllerId != controller.Id))
                            {
                                game.Controllers.Add(new GameControllerSupport { ControllerId = controller.Id, GameId = game.Id, SupportLevel = null });
                            }
                        }
                    }

                    // GOG screenshots and box art are gathered only without a local database
                    // match, and null URLs are skipped.
                    if (!localDb)
                    {
                        // GOG Screenshot
                        if (task.ImageTypesToDownload.Contains("GOG Screenshot"))
                        {
                            if (gogGame.ScreenShots?.Any() == true)
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("GOG Screenshot");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("GOG Screenshot")?.Length ?? 0) == 0)
                                {
                                    foreach (var url in gogGame.ScreenShots.Where(e => e != null))
                                    {
                                        sdkImageUrlToTypeMap.Add(url, "GOG Screenshot");
                                    }
                                }
                            }
                        }
                        if (task.ImageTypesToDownload.Contains("GOG Poster"))
                        {
                            if (gogGame.BoxArtImages?.Any() == true)
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("GOG Poster");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("GOG Poster")?.Length ?? 0) == 0)
                                {
                                    foreach (var url in gogGame.BoxArtImages.Where(e => e != null))
                                    {
                                        sdkImageUrlToTypeMap.Add(url, "GOG Poster");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region Epic Games

            // Epic poster URLs have their own map because they are queued with extra arguments at
            // the end.
            var epicGameImageUrlToTypeMap = new Dictionary<string, string>();

            // The library entry is looked up again here and reassigns epicGame, which the final
            // Epic queue call reads.
            if (!task.SkipEpicGames && game.HasEpicGamesId(out string epicGamesGameId) && task.EpicGamesLibrary.ContainsKey(epicGamesGameId))
            {
                epicGame = task.EpicGamesLibrary[epicGamesGameId];
                // Description and developer follow the shared gate with
                // PrioritizeEpicGamesMetadata; the description is stored as given, without
                // StripHTML.
                if (!String.IsNullOrWhiteSpace(epicGame?.Description))
                {
                    if (String.IsNullOrWhiteSpace(game.Notes) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeEpicGamesMetadata == true)
                            game.Notes = epicGame.Description;
                    }
                }
                if (!String.IsNullOrWhiteSpace(epicGame.Developer))
                {
                    if (String.IsNullOrWhiteSpace(game.Developer) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeEpicGamesMetadata == true)
                            game.Developer = epicGame.Developer;
                    }
                }
                if (!localDb)
                {
                    // Images are picked by substring of their Type: "ESRB" for screenshots,
                    // "DieselGameBoxWide" for backgrounds, "DieselGameBox" for the clear logo and
                    // "OfferImageTall" for posters. Images with a null type are skipped.
                    if (epicGame.Images?.Length > 0)
                    {
                        // Epic Games screenshot
                        if (task.ImageTypesToDownload.Contains("Epic Games Screenshot"))
                        {
                            if (epicGame.Images.Any((EpicGame.GameImage e) => e.Type != null && e.Type.Contains("ESRB")))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Epic Games Screenshot");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Epic Games Screenshot")?.Length ?? 0) == 0)
                                {
                                    foreach (var url in epicGame.Images.Where(e => e.Type != null ? e.Type.Contains("ESRB") : false).Select(e => e.Url))
                                    {
                                        urlToImageTypes.Add(url, "Epic Games Screenshot");
                                    }
                                }
                            }
                        }

                        // Epic Games background
                        if (task.ImageTypesToDownload.Contains("Epic Games Background"))
                        {
                            if (epicGame.Images.Any((EpicGame.GameImage e) => e.Type != null && e.Type.Contains("DieselGameBoxWide")))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Epic Games Background");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Epic Games Background")?.Length ?? 0) == 0)
                                {
                                    foreach (var url in epicGame.Images.Where(e => e.Type != null ? e.Type.Contains("DieselGameBoxWide") : false).Select(e => e.Url))
                                    {
                                        urlToImageTypes.Add(url, "Epic Games Background");
                                    }
                                }
                            }
                        }

                        // Epic Games ClearLogo
                        if (task.ImageTypesToDownload.Contains(Strings.LabelEpicGamesClearLogo))
                        {
                            if (epicGame.Images.Any((EpicGame.GameImage e) => e.Type != null && e.Type.Contains("DieselGameBox")))
                            {
                                // The same shared Clear Logo rules as the other stores apply.
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata && !clearLogo)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Clear Logo");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Clear Logo")?.Length ?? 0) == 0 | removeCorrupt)
                                {
                                    foreach (var url in epicGame.Images.Where(e => e.Type != null ? e.Type.Contains("DieselGameBox") : false).Select(e => e.Url))
                                    {
                                        urlToImageTypes.Add(url, "Clear Logo");
                                    }
                                }
                            }
                        }
                        // Epic Games Box Art
                        if (task.ImageTypesToDownload.Contains("Epic Games Poster"))
                        {
                            if (epicGame.Images.Any((EpicGame.GameImage e) => e.Type != null && e.Type.Contains("OfferImageTall")))
                            {
                                if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                                {
                                    var paths = game.GetImageFilePathsForAllRegions("Epic Games Poster");
                                    foreach (var path in paths)
                                    {
                                        try
                                        {
#pragma warning disable CA1416 // Validate platform compatibility
                                            File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                        }
                                        catch (Exception ex)
                                        {
                                            Root.Logging.PublishIgnoredException(ex);
                                        }
                                    }
                                }
                                if ((game.GetImageFilePathsForAllRegions("Epic Games Poster")?.Length ?? 0) == 0)
                                {
                                    // Posters go to the Epic map, while the other Epic types go to
                                    // the shared map.
                                    foreach (var url in epicGame.Images.Where(e => e.Type != null ? e.Type.Contains("OfferImageTall") : false).Select(e => e.Url))
                                    {
                                        epicGameImageUrlToTypeMap.Add(url, "Epic Games Poster");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region Amazon

            // Amazon Background
            if (amazonGame != null)
            {
                // Amazon supplies images only, and only without a local database match;
                // backgrounds and screenshots queue every listed URL.
                if (!localDb)
                {
                    if (task.ImageTypesToDownload.Contains("Amazon Background"))
                    {
                        if (amazonGame.Backgrounds?.Count > 0)
                        {
                            if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                            {
                                var paths = game.GetImageFilePathsForAllRegions("Amazon Background");
                                foreach (var path in paths)
                                {
                                    try
                                    {
#pragma warning disable CA1416 // Validate platform compatibility
                                        File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                            }
                            if ((game.GetImageFilePathsForAllRegions("Amazon Background")?.Length ?? 0) == 0)
                            {
                                foreach (var url in amazonGame.Backgrounds)
                                {
                                    urlToImageTypes.Add(url, "Amazon Background");
                                }
                            }
                        }
                    }
                    // Amazon Screenshot
                    if (task.ImageTypesToDownload.Contains("Amazon Screenshot"))
                    {
                        if (amazonGame.Screenshots?.Count > 0)
                        {
                            if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                            {
                                var paths = game.GetImageFilePathsForAllRegions("Amazon Screenshot");
                                foreach (var path in paths)
                                {
                                    try
                                    {
#pragma warning disable CA1416 // Validate platform compatibility
                                        File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                            }
                            if ((game.GetImageFilePathsForAllRegions("Amazon Screenshot")?.Length ?? 0) == 0)
                            {
                                foreach (var url in amazonGame.Screenshots)
                                {
                                    urlToImageTypes.Add(url, "Amazon Screenshot");
                                }
                            }
                        }
                    }
                    // Amazon Poster
                    if (task.ImageTypesToDownload.Contains("Amazon Poster"))
                    {
                        if (!string.IsNullOrWhiteSpace(amazonGame.PosterUrl))
                        {
                            if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                            {
                                var paths = game.GetImageFilePathsForAllRegions("Amazon Poster");
                                foreach (var path in paths)
                                {
                                    try
                                    {
#pragma warning disable CA1416 // Validate platform compatibility
                                        File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                            }
                            if ((game.GetImageFilePathsForAllRegions("Amazon Poster")?.Length ?? 0) == 0)
                            {
                                urlToImageTypes.Add(amazonGame.PosterUrl, "Amazon Poster");
                            }
                        }
                    }
                }
            }

            #endregion

            // Origin resources
            if (!string.IsNullOrWhiteSpace(game.OriginAppId) && eaGames.ContainsKey(game.OriginAppId))
            {
                var eaGame = eaGames[game.OriginAppId];
                if (!string.IsNullOrWhiteSpace(eaGame.Developer))
                {
                    if (String.IsNullOrWhiteSpace(game.Developer) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.Developer = eaGame.Developer;
                    }
                }
                if (!string.IsNullOrWhiteSpace(eaGame.Publisher))
                {
                    if (String.IsNullOrWhiteSpace(game.Publisher) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.Publisher = eaGame.Publisher;
                    }
                }
                if (!string.IsNullOrWhiteSpace(eaGame.Rating))
                {
                    if (String.IsNullOrWhiteSpace(game.Rating) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.Rating = eaGame.Rating;
                    }
                }
                if (!string.IsNullOrWhiteSpace(eaGame.Genres))
                {
                    if (String.IsNullOrWhiteSpace(game.GenresString) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.GenresString = eaGame.Genres;
                    }
                }
                if (!string.IsNullOrWhiteSpace(eaGame.Description))
                {
                    if (String.IsNullOrWhiteSpace(game.Notes) || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.Notes = eaGame.Description;
                    }
                }
                if (eaGame.ReleaseDate != null)
                {
                    if (game.ReleaseDate == null || task.DownloadMode == DownloadMode.RedownloadMetadata)
                    {
                        if (!localDb || task?.PrioritizeOriginMetadata == true)
                            game.ReleaseDate = eaGame.ReleaseDate.Value;
                    }
                }
                // The manual is handled outside the local-database check, so it can be queued even
                // when a database game matched. It is skipped only when a manual file already
                // exists and the task is not redownloading, and it is queued under the "Manual"
                // type.
                if (task.ImageTypesToDownload.Contains(Strings.LabelOriginGameManual) && !string.IsNullOrWhiteSpace(eaGame.ManualUrl))
                {
                    var downloadManual = true;
                    var manualPath = game.GetManualPath();
                    if (!string.IsNullOrWhiteSpace(manualPath) && File.Exists(manualPath) && task.DownloadMode != DownloadMode.RedownloadMetadata)
                        downloadManual = false;

                    if (downloadManual)
                        urlToImageTypes.Add(eaGame.ManualUrl, "Manual");
                }
                // Origin background, poster, screenshots and clear logo follow the same
                // delete-then-check rules as the other stores.
                if (!localDb)
                {
                    if (task.ImageTypesToDownload.Contains("Origin Background") && !string.IsNullOrWhiteSpace(eaGame.BackgroundUrl))
                    {
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            var paths = game.GetImageFilePathsForAllRegions("Origin Background");
                            foreach (var path in paths)
                            {
                                try
                                {
#pragma warning disable CA1416 // Validate platform compatibility
                                    File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                }
                                catch (Exception ex)
                                {
                                    Root.Logging.PublishIgnoredException(ex);
                                }
                            }
                        }
                        if ((game.GetImageFilePathsForAllRegions("Origin Background")?.Length ?? 0) == 0)
                        {
                            urlToImageTypes.Add(eaGame.BackgroundUrl, "Origin Background");
                        }
                    }
                    if (task.ImageTypesToDownload.Contains("Origin Poster") && !string.IsNullOrWhiteSpace(eaGame.PosterUrl))
                    {
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                        {
                            var paths = game.GetImageFilePathsForAllRegions("Origin Poster");
                            foreach (var path in paths)
                            {
                                try
                                {
#pragma warning disable CA1416 // Validate platform compatibility
                                    File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                }
                                catch (Exception ex)
                                {
                                    Root.Logging.PublishIgnoredException(ex);
                                }
                            }
                        }
                        if ((game.GetImageFilePathsForAllRegions("Origin Poster")?.Length ?? 0) == 0)
                        {
                            urlToImageTypes.Add(eaGame.PosterUrl, "Origin Poster");
                        }
                    }
                    if (task.ImageTypesToDownload.Contains("Origin Screenshot"))
                    {
                        if (eaGame.ScreenshotUrls?.Count > 0)
                        {
                            if (task.DownloadMode == DownloadMode.RedownloadMetadata)
                            {
                                var paths = game.GetImageFilePathsForAllRegions("Origin Screenshot");
                                foreach (var path in paths)
                                {
                                    try
                                    {
#pragma warning disable CA1416 // Validate platform compatibility
                                        File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                            }
                            if ((game.GetImageFilePathsForAllRegions("Origin Screenshot")?.Length ?? 0) == 0)
                            {
                                foreach (var url in eaGame.ScreenshotUrls)
                                {
                                    urlToImageTypes.Add(url, "Origin Screenshot");
                                }
                            }
                        }
                    }
                    if (task.ImageTypesToDownload.Contains(Strings.LabelOriginClearLogo) && !string.IsNullOrWhiteSpace(eaGame.ClearLogoUrl))
                    {
                        if (task.DownloadMode == DownloadMode.RedownloadMetadata && !clearLogo)
                        {
                            var paths = game.GetImageFilePathsForAllRegions("Clear Logo");
                            foreach (var path in paths)
                            {
                                try
                                {
#pragma warning disable CA1416 // Validate platform compatibility
                                    File.Delete(path);
#pragma warning restore CA1416 // Validate platform compatibility
                                }
                                catch (Exception ex)
                                {
                                    Root.Logging.PublishIgnoredException(ex);
                                }
                            }
                        }
                        if ((game.GetImageFilePathsForAllRegions("Clear Logo")?.Length ?? 0) == 0 | removeCorrupt)
                        {
                            urlToImageTypes.Add(eaGame.ClearLogoUrl, "Clear Logo");
                        }
                    }
                }

            }
            // One last check to make sure the title hasn't changed
            if (origGameTitle != game.Title)
            {
                // Every image type about to be queued is added to the rename set. The record maps
                // the game id to the original title with a copy of that set, replacing any earlier
                // record for the same game.
                foreach (var pair in urlToImageTypes)
                {
                    renamedGame.Add(pair.Value);
                }

                foreach (var pair in sdkImageUrlToTypeMap)
                {
                    renamedGame.Add(pair.Value);
                }
                foreach (var pair in epicGameImageUrlToTypeMap)
                {
                    renamedGame.Add(pair.Value);
                }

                task.RenamedGames[game.Id] = new KeyValuePair<string, HashSet<string>>(origGameTitle, new HashSet<string>(renamedGame));
            }

            // Queue failures for the three maps are swallowed; metadata changes made above are
            // kept.
            if (urlToImageTypes.Count > 0)
            {
                try
                {
                    BulkImageDownloader.Queue(game, urlToImageTypes, null, string.Empty, null, task.RemoveRoughDuplicates, task.MediaLimit);
                }
                catch
                {
                    // ignored
                }
            }
            if (sdkImageUrlToTypeMap.Count > 0)
            {
                try
                {
                    // GOG URLs are queued with the same arguments as the shared map.
                    BulkImageDownloader.Queue(game, sdkImageUrlToTypeMap, null, string.Empty, null, task.RemoveRoughDuplicates, task.MediaLimit);
                }
                catch
                {
                    // ignored
                }
            }
            if (epicGameImageUrlToTypeMap.Count > 0)
            {
                try
                {
                    // Epic posters are queued with extra fixed arguments and the URL of the first
                    // OfferImageTall image, or an empty string when there is none.
                    BulkImageDownloader.Queue(game, epicGameImageUrlToTypeMap, 342, 482, true, epicGame.Images?.FirstOrDefault(e => e.Type != null && e.Type.Contains("OfferImageTall"))?.Url ?? string.Empty, task.RemoveRoughDuplicates, task.MediaLimit);
                }
                catch
                {
                    // ignored
                }
            }

        }
    }
}
