/*
 * Runs a bulk metadata and media download for a set of games and builds the list of image-type
 * choices offered before such a run. Run may load a list of cinematic theme videos and refresh the
 * local metadata database. It then walks the task's games, calling UpdateGameMetadataAndMedia for
 * each, and finally queues bezel and EmuMovies downloads through BulkImageDownloader. Progress,
 * cancellation and errors all go through App.MainViewModel.WorkingViewModel. Errors are gathered
 * in task.Errors instead of ending the run, and successfully updated games are gathered in
 * task.Games. GetImageTypeOptions pairs each offered type name with whether it starts selected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using static Unbroken.ValtaLor.Windows.Integrations.Steam;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// Errors inside the guarded steps are recorded in task.Errors and the run goes on; only
        /// cancellation ends it early, by setting task.Cancelled and returning. When skipDbUpdate
        /// is true, both the local database download and the ForcePopulate call are skipped, but
        /// the database section still runs its cancellation check.
        /// </summary>
        protected void Run(DownloadMetadataTask task, bool skipDbUpdate = false)
        {
            // Switches the working view to an indeterminate state before any slow work starts;
            // later steps report into it.
            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageProcessingMissingMedia);

            // Both stay null unless the theme-video option is on and the lookup succeeds; the
            // per-game theme video lookup further down needs both to be set.
            string localDbPath = null;
            Dictionary<string, List<string>> infoList = null;
            if (task.DownloadBigBoxCinematixGameThemeVideo)
            {
                // A failure here only loses theme videos: the error is recorded, infoList stays
                // null, and metadata downloading continues.
                try
                {
                    App.MainViewModel.WorkingViewModel
                        .ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos);
                    var lbbStorePath = LocalDb.GetLBBStorePath();

                    // GetGameThemeVideosList fills localDbPath through ref as well as returning
                    // the list, so both values come from this one call.
                    infoList = LocalDb.GetGameThemeVideosList(lbbStorePath, ref localDbPath);
                }
                catch (Exception err)
                {
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos,
                            err.Message));
                }
            }

            if (task.SearchLocalDb)
            {
                // Downloads only when the local data reports itself outdated and the caller has
                // not asked to skip it. The progress callback multiplies its value by 100, so a
                // value such as 0.25 is reported as 25. The second delegate lets the download poll
                // the working view's Cancelled flag.
                if (LocalDbWindows.NeedsUpdate && !skipDbUpdate)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
                    try
                    {
                        LocalDbWindows.DownloadUpdate(
                            pn => App.MainViewModel.WorkingViewModel.ReportProgress(pn * 100),
                            () => App.MainViewModel.WorkingViewModel.Cancelled,
                            true);
                    }
                    catch (Exception downloadError)
                    {
                        // A failed refresh is not fatal: the error is recorded and the run
                        // continues with whatever local data is already present.
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                            string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated,
                                downloadError.Message));
                    }
                }

                // Checked right after the download, because the cancel delegate above can be what
                // stopped it; returning here also skips ForcePopulate.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }

                if (!skipDbUpdate)
                {
                    // Skipped under skipDbUpdate, like the download above.
                    Unbroken.ValtaLor.Search.LocalDb.ForcePopulate();
                }
            }

            // Covers runs where SearchLocalDb is false, so the check above never ran, and a cancel
            // made during the theme-video lookup.
            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
                task.Cancelled = true;
                return;
            }

            List<Unbroken.ValtaLor.Windows.Data.Game> allGames = task.GetGames();

            // Games are processed one at a time in list order; the index feeds the progress count.
            for (int i = 0; i < allGames.Count; i++)
            {
                Unbroken.ValtaLor.Windows.Data.Game game = allGames[i];

                // Checked before each game, so a cancel takes effect once the current game
                // finishes. Games already done stay in task.Games, but the bezel and EmuMovies
                // queueing after the loop does not happen.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }

                // Progress is 1-based: the third of ten games reports 3 of 10 with that game's
                // title.
                App.MainViewModel.WorkingViewModel.ReportProgress(
                    i + 1,
                    allGames.Count,
                    string.Format(CultureInfo.CurrentCulture, Strings.MessageDownloadingMetadataFor,
                        game.Title));

                // Resolved only when both the list and the database path were obtained; otherwise
                // the game gets null. The store path is looked up again for each game.
                string localThemeVideo = infoList != null && !string.IsNullOrEmpty(localDbPath)
                    ? LocalDb.GetGameThemeVideoUrl(LocalDb.GetLBBStorePath(), game.Platform,
                        game.Title, infoList, localDbPath)
                    : null;

                var isArcade = false;
                // A game counts as arcade when its platform is literally "Arcade" or "MAME", or
                // when its platform is found in the data manager's Platforms with ScrapeAs set to
                // "Arcade". For example, a platform with another name whose ScrapeAs is "Arcade"
                // also sets the flag.
                if (game.Platform == "Arcade" || game.Platform == "MAME")
                {
                    isArcade = true;
                }
                else if (((DataManagerBase)Root.DataManager).Platforms.TryGetValue(game.Platform, out PlatformBase platform) &&
                         platform.ScrapeAs == "Arcade")
                {
                    isArcade = true;
                }

                try
                {
                    // A fresh empty EmuMovies result list is passed for every game. Any
                    // integration map field that is null is replaced by an empty dictionary, so
                    // the callee always gets non-null maps.
                    UpdateGameMetadataAndMedia(
                        game,
                        task,
                        new List<EmuMoviesSearchResult>(),
                        localThemeVideo,
                        isArcade,
                        m_EaGames ?? new Dictionary<string, EaGame>(),
                        m_AmazonGames ?? new Dictionary<string, AmazonGame>(),
                        m_SteamGames ?? new Dictionary<int, OwnedSteamGameData>(),
                        m_GogGames ?? new Dictionary<string, Integrations.Gog.Gog.GameData>()
                    );

                    // Only games whose update did not throw are added; the emptiness of task.Games
                    // later decides whether bezels are queued.
                    task.Games.Add(game);
                }

                catch (Exception downloadError)
                {
                    // The message is chosen by a substring test. Any exception text that contains
                    // "404" anywhere uses the 404-specific string; any other text uses the general
                    // one. Both get the game title and the raw message.
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                        !downloadError.Message.Contains("404")
                            ? string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorCouldNotDownloadMetadataOrImagesFor,
                                game.Title, downloadError.Message)
                            : string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorCouldNotDownloadMetadataOrImagesFor404,
                                game.Title, downloadError.Message));
                }
            }

            // Bezels are queued only when at least one game was updated without an exception.
            if (!task.Games.IsEmpty)
            {
                if (task.DownloadSystemBezels || task.DownloadThemeBezels)
                {
                    // The list is fetched again from task.GetGames, not taken from task.Games, so
                    // bezels are queued for the whole game list, including games whose update
                    // failed. The last argument is true only in MissingFilesOnly mode.
                    allGames = task.GetGames();

                    BulkImageDownloader.QueueBezels(allGames, task.DownloadSystemBezels,
                        task.DownloadThemeBezels,
                        task.PreferThemeBezels,
                        task.DownloadMode == DownloadMode.MissingFilesOnly);
                }
            }

            // Unlike bezels, this does not depend on any game succeeding. It uses allGames, which
            // is either the first fetch or the re-fetch made for bezels.
            if (task.EmuMoviesMediaTypes.Count > 0)
            {
                BulkImageDownloader.Queue(task.MediaLimit,
                    allGames,
                    task.EmuMoviesMediaTypes
                );
            }

            return;
        }

        /// <summary>
        /// Takes an untyped state object. It does nothing unless the state is a Game with no
        /// existing video path (GetVideoPath(false) empty) and an application path that starts with
        /// the Steam run-game prefix, ignoring case and surrounding whitespace.
        /// </summary>
        private static void QueueSteamTrailerVideo(object state)
        {
            if (!(state is Unbroken.ValtaLor.Windows.Data.Game game) ||
                !string.IsNullOrEmpty(((IGame)state).GetVideoPath(false)))
            {
                return;
            }

            if (((IGame)state).ApplicationPath != null &&
                ((IGame)state).ApplicationPath.Trim()
                .StartsWith("steam://rungameid/", StringComparison.OrdinalIgnoreCase))
            {
                var steamId = ((IGame)state).ApplicationPath.Trim().Replace("steam://rungameid/", string.Empty);
                var trailerVideoUrl = SteamGame.GetTrailerVideoUrl(steamId);
                // Queues only when the lookup returns a URL. The single-entry dictionary maps that
                // URL to the Trailer video type; the other arguments are null or false, so no
                // images are queued with it.
                if (!string.IsNullOrEmpty(trailerVideoUrl))
                {
                    BulkImageDownloader.Queue(
                        game,
                        (IDictionary<string, string>)null,
                        null,
                        null,
                        new Dictionary<string, string>() { { trailerVideoUrl, VideoTypes.Trailer } },
                        false,
                        null
                    );
                }
            }
        }

        /// <summary>
        /// Returns pairs of (type label, selected by default). When gameIds is null, each
        /// storefront group depends on whether any game in the library has that storefront's id.
        /// Otherwise only the listed games are checked, and each id must exist in the data
        /// manager's Games or the indexer lookup fails.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeOptions(IReadOnlyCollection<string> gameIds)
        {
            List<KeyValuePair<string, bool>> typeOptions = new List<KeyValuePair<string, bool>>();
            // The base list leaves out integration image types, because those are added below only
            // for storefronts that actually apply.
            foreach (string imageType in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
                {
                    typeOptions.Add(new KeyValuePair<string, bool>(imageType,
                        Root.DataManager.ShouldSelectImageType(imageType)));
                }
            }

            // The theme-video option is always offered; whether it starts selected comes from the
            // import settings.
            typeOptions.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo,
                Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));

            // One flag per storefront, so each group is added at most once however many games
            // carry that id.
            bool steam = false;
            bool gog = false;
            bool epic = false;
            bool uplay = false;
            bool origin = false;
            bool amazon = false;
            if (gameIds != null)
            {
                string appId = null;
                foreach (string allGamesId in gameIds)
                {
                    // Stops scanning as soon as all six groups have been added, since later games
                    // cannot add anything.
                    if (steam && gog && epic && uplay &&
                        origin && amazon)
                    {
                        break;
                    }

                    // The found id is written into appId but not used further. Each option starts
                    // selected when no ImageTypeSettings entry exists for its name, or when the
                    // entry's IsDefault is true. For example, with no "Steam Banner" entry the
                    // banner starts selected.
                    if (!steam && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasSteamAppId(out appId, true))
                    {
                        ImageTypeSettings imageTypeSettings;
                        typeOptions.Add(new KeyValuePair<string, bool>("Steam Screenshot",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Screenshot",
                                out imageTypeSettings) || imageTypeSettings.IsDefault));
                        ImageTypeSettings imageTypeSettings2;
                        typeOptions.Add(new KeyValuePair<string, bool>("Steam Banner",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Banner",
                                out imageTypeSettings2) || imageTypeSettings2.IsDefault));
                        ImageTypeSettings imageTypeSettings3;
                        typeOptions.Add(new KeyValuePair<string, bool>("Steam Poster",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Poster",
                                out imageTypeSettings3) || imageTypeSettings3.IsDefault));
                        ImageTypeSettings imageTypeSettings4;
                        // The label is specific to Steam, but the default comes from the shared
                        // "Clear Logo" entry. The same holds for the Epic, Uplay and Origin clear
                        // logos, so all of them start in the same state.
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelSteamClearLogo,
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                                out imageTypeSettings4) || imageTypeSettings4.IsDefault));
                        // The trailer default comes from the import settings rather than
                        // ImageTypeSettings.
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.ValueSteamTrailerVideo,
                            Root.DataManager.Settings.ImportDefaultSteamTrailerVideo));
                        steam = true;
                    }

                    // GOG adds only a poster and a screenshot option.
                    if (!gog && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasGogAppId(out appId, true))
                    {
                        ImageTypeSettings imageTypeSettings5;
                        typeOptions.Add(new KeyValuePair<string, bool>("GOG Poster",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Poster",
                                out imageTypeSettings5) || imageTypeSettings5.IsDefault));
                        ImageTypeSettings imageTypeSettings6;
                        typeOptions.Add(new KeyValuePair<string, bool>("GOG Screenshot",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Screenshot",
                                out imageTypeSettings6) || imageTypeSettings6.IsDefault));
                        gog = true;
                    }

                    if (!epic && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasEpicGamesId(out appId, true))
                    {
                        ImageTypeSettings imageTypeSettings7;
                        typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Screenshot",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Screenshot",
                                out imageTypeSettings7) || imageTypeSettings7.IsDefault));
                        ImageTypeSettings imageTypeSettings8;
                        typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Background",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Background",
                                out imageTypeSettings8) || imageTypeSettings8.IsDefault));
                        ImageTypeSettings imageTypeSettings9;
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelEpicGamesClearLogo,
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                                out imageTypeSettings9) || imageTypeSettings9.IsDefault));
                        ImageTypeSettings imageTypeSettings10;
                        typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Poster",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Poster",
                                out imageTypeSettings10) || imageTypeSettings10.IsDefault));
                        epic = true;
                    }

                    if (!uplay && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasUplayGameId(out appId, true))
                    {
                        ImageTypeSettings imageTypeSettings11;
                        typeOptions.Add(new KeyValuePair<string, bool>("Uplay Background",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Background",
                                out imageTypeSettings11) || imageTypeSettings11.IsDefault));
                        ImageTypeSettings imageTypeSettings12;
                        typeOptions.Add(new KeyValuePair<string, bool>("Uplay Thumbnail",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Thumbnail",
                                out imageTypeSettings12) || imageTypeSettings12.IsDefault));
                        ImageTypeSettings imageTypeSettings13;
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelUplayUbisoftConnectClearLogo,
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                                out imageTypeSettings13) || imageTypeSettings13.IsDefault));
                        uplay = true;
                    }

                    // HasOriginAppId takes no id argument, unlike the other storefront checks.
                    if (!origin && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasOriginAppId(true))
                    {
                        ImageTypeSettings imageTypeSettings14;
                        typeOptions.Add(new KeyValuePair<string, bool>("Origin Screenshot",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Screenshot",
                                out imageTypeSettings14) || imageTypeSettings14.IsDefault));
                        ImageTypeSettings imageTypeSettings15;
                        typeOptions.Add(new KeyValuePair<string, bool>("Origin Background",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Background",
                                out imageTypeSettings15) || imageTypeSettings15.IsDefault));
                        ImageTypeSettings imageTypeSettings16;
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelOriginClearLogo,
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                                out imageTypeSettings16) || imageTypeSettings16.IsDefault));
                        ImageTypeSettings imageTypeSettings17;
                        typeOptions.Add(new KeyValuePair<string, bool>("Origin Poster",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Poster",
                                out imageTypeSettings17) || imageTypeSettings17.IsDefault));
                        // The game-manual option always starts unselected.
                        typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelOriginGameManual, false));
                        origin = true;
                    }

                    // HasAmazonGamesId takes appId by ref, so it receives whatever an earlier
                    // check in this iteration wrote there.
                    if (!amazon && ((Unbroken.ValtaLor.Windows.Data.Game)((DataManagerBase)Root.DataManager).Games[allGamesId]).HasAmazonGamesId(ref appId, true))
                    {
                        ImageTypeSettings imageTypeSettings18;
                        typeOptions.Add(new KeyValuePair<string, bool>("Amazon Screenshot",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Screenshot",
                                out imageTypeSettings18) || imageTypeSettings18.IsDefault));
                        ImageTypeSettings imageTypeSettings19;
                        typeOptions.Add(new KeyValuePair<string, bool>("Amazon Background",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Background",
                                out imageTypeSettings19) || imageTypeSettings19.IsDefault));
                        ImageTypeSettings imageTypeSettings20;
                        typeOptions.Add(new KeyValuePair<string, bool>("Amazon Poster",
                            !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Poster",
                                out imageTypeSettings20) || imageTypeSettings20.IsDefault));
                        amazon = true;
                    }
                }
            }
            else
            {
                // This branch adds the same groups with the same labels and defaults as the
                // per-game branch. Each group's check runs once here, so no flags are needed.
                if (Root.DataManager.ContainsAnySteamAppId())
                {
                    ImageTypeSettings imageTypeSettings;
                    typeOptions.Add(new KeyValuePair<string, bool>("Steam Screenshot",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Screenshot",
                            out imageTypeSettings) || imageTypeSettings.IsDefault));
                    ImageTypeSettings imageTypeSettings2;
                    typeOptions.Add(new KeyValuePair<string, bool>("Steam Banner",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Banner",
                            out imageTypeSettings2) || imageTypeSettings2.IsDefault));
                    ImageTypeSettings imageTypeSettings3;
                    typeOptions.Add(new KeyValuePair<string, bool>("Steam Poster",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Steam Poster",
                            out imageTypeSettings3) || imageTypeSettings3.IsDefault));
                    ImageTypeSettings imageTypeSettings4;
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelSteamClearLogo,
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                            out imageTypeSettings4) || imageTypeSettings4.IsDefault));
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.ValueSteamTrailerVideo,
                        Root.DataManager.Settings.ImportDefaultSteamTrailerVideo));
                }

                if (Root.DataManager.ContainsAnyGogAppId())
                {
                    ImageTypeSettings imageTypeSettings5;
                    typeOptions.Add(new KeyValuePair<string, bool>("GOG Poster",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Poster",
                            out imageTypeSettings5) || imageTypeSettings5.IsDefault));
                    ImageTypeSettings imageTypeSettings6;
                    typeOptions.Add(new KeyValuePair<string, bool>("GOG Screenshot",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Screenshot",
                            out imageTypeSettings6) || imageTypeSettings6.IsDefault));
                }


                // Epic adds a screenshot, a background, its clear logo and a poster.
                if (Root.DataManager.ContainsAnyEpicGameId())
                {
                    ImageTypeSettings imageTypeSettings7;
                    typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Screenshot",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Screenshot",
                            out imageTypeSettings7) || imageTypeSettings7.IsDefault));
                    ImageTypeSettings imageTypeSettings8;
                    typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Background",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Background",
                            out imageTypeSettings8) || imageTypeSettings8.IsDefault));
                    ImageTypeSettings imageTypeSettings9;
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelEpicGamesClearLogo,
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                            out imageTypeSettings9) || imageTypeSettings9.IsDefault));
                    ImageTypeSettings imageTypeSettings10;
                    typeOptions.Add(new KeyValuePair<string, bool>("Epic Games Poster",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Poster",
                            out imageTypeSettings10) || imageTypeSettings10.IsDefault));
                }

                // Uplay adds a background, a thumbnail and its clear logo.
                if (Root.DataManager.ContainsAnyUplayGameId())
                {
                    ImageTypeSettings imageTypeSettings11;
                    typeOptions.Add(new KeyValuePair<string, bool>("Uplay Background",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Background",
                            out imageTypeSettings11) || imageTypeSettings11.IsDefault));
                    ImageTypeSettings imageTypeSettings12;
                    typeOptions.Add(new KeyValuePair<string, bool>("Uplay Thumbnail",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Thumbnail",
                            out imageTypeSettings12) || imageTypeSettings12.IsDefault));
                    ImageTypeSettings imageTypeSettings13;
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelUplayUbisoftConnectClearLogo,
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                            out imageTypeSettings13) || imageTypeSettings13.IsDefault));
                }

                // Origin adds a screenshot, background, clear logo and poster, plus the
                // always-unselected game manual.
                if (Root.DataManager.ContainsAnyOriginId())
                {
                    ImageTypeSettings imageTypeSettings14;
                    typeOptions.Add(new KeyValuePair<string, bool>("Origin Screenshot",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Screenshot",
                            out imageTypeSettings14) || imageTypeSettings14.IsDefault));
                    ImageTypeSettings imageTypeSettings15;
                    typeOptions.Add(new KeyValuePair<string, bool>("Origin Background",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Background",
                            out imageTypeSettings15) || imageTypeSettings15.IsDefault));
                    ImageTypeSettings imageTypeSettings16;
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelOriginClearLogo,
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo",
                            out imageTypeSettings16) || imageTypeSettings16.IsDefault));
                    ImageTypeSettings imageTypeSettings17;
                    typeOptions.Add(new KeyValuePair<string, bool>("Origin Poster",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Poster",
                            out imageTypeSettings17) || imageTypeSettings17.IsDefault));
                    typeOptions.Add(new KeyValuePair<string, bool>(Strings.LabelOriginGameManual, false));
                }

                // Amazon adds a screenshot, a background and a poster; it has no clear logo
                // option.
                if (Root.DataManager.ContainsAnyAmazonGameId())
                {
                    ImageTypeSettings imageTypeSettings18;
                    typeOptions.Add(new KeyValuePair<string, bool>("Amazon Screenshot",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Screenshot",
                            out imageTypeSettings18) || imageTypeSettings18.IsDefault));
                    ImageTypeSettings imageTypeSettings19;
                    typeOptions.Add(new KeyValuePair<string, bool>("Amazon Background",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Background",
                            out imageTypeSettings19) || imageTypeSettings19.IsDefault));
                    ImageTypeSettings imageTypeSettings20;
                    typeOptions.Add(new KeyValuePair<string, bool>("Amazon Poster",
                        !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Poster",
                            out imageTypeSettings20) || imageTypeSettings20.IsDefault));
                }
            }

            // The order is fixed: base types, then the theme video, then any storefront groups in
            // the order Steam, GOG, Epic, Uplay, Origin, Amazon.
            return typeOptions.ToArray();
        }
    }
}
