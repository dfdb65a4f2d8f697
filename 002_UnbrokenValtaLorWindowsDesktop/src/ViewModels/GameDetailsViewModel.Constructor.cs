/*
 * Builds the details panel state for one game, or for no game, when the view model is constructed.
 * With no game it collapses every optional section and asks WPF to re-query command states. With a
 * game it first refreshes the game's installed flag from whichever store integration matches its
 * ids. It then fills VisibleMetadata in a fixed order from the ShowDetail settings, prepares star
 * rating, video, notes, dates, images and documents, and queues the slower loading and visual
 * setup. It also picks the similar, recommended and port suggesters. The double-click handler at
 * the end runs when a suggested game is activated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public partial class GameDetailsViewModel : ViewModelBase {
        /// <summary>
        /// isWindowClosed is optional; when it is supplied the view model treats itself as hosted
        /// in a separate window, and the callback is kept so later code can check whether that
        /// window has closed.
        /// </summary>
        public GameDetailsViewModel(Game game, Brush backgroundBrush, Func<bool>? isWindowClosed = null)
        {
            // All loading, error and progress indicators start collapsed so nothing flashes before
            // the asynchronous loads decide what to show.
            this.m_AchievementsVisibility = Visibility.Collapsed;
            this.m_AchievementsLoadingVisibility = Visibility.Collapsed;
            this.m_AchievementsErrorVisibility = Visibility.Collapsed;
            this.m_AchievementsLoginVisibility = Visibility.Collapsed;
            this.m_AchievementsProgressVisibility = Visibility.Collapsed;
            this.m_PlayVisibility = Visibility.Collapsed;
            this.m_FavoriteVisibility = Visibility.Collapsed;
            this.m_HighScoresLoadingVisibility = Visibility.Collapsed;
            this.m_HighScoresErrorVisibility = Visibility.Collapsed;
            this.m_MameLeaderboardLoadingVisibility = Visibility.Collapsed;
            this.m_AchievementsProgressText = string.Empty;
            this.m_Achievements = new AchievementsCollection();
            this.m_IsWindowClosed = isWindowClosed;
            // IsInWindow depends only on whether a close-check callback was passed, not on its
            // result.
            this.IsInWindow = isWindowClosed != null;
            this.m_ViewAchievementsCommand = new ActionCommand(new Action(this.SelectAchievementsTab));
            this.m_StarRatingImages = new List<Image>();
            // Game is assigned before the null check, so a null game is stored as well and the
            // rest of the constructor branches on it.
            this.Game = game;
            this.m_VisibleMetadata = new BindableCollection<HeaderValuesPair>();
            this.HighScoresSupportedVisibility = Visibility.Collapsed;
            this.HighScoresNotSupportedVisibility = Visibility.Collapsed;
            this.MameLeaderboardYearlyVisibility = Visibility.Collapsed;
            this.MameLeaderboardWeeklyVisibility = Visibility.Collapsed;
            this.MameLeaderboardMonthlyVisibility = Visibility.Collapsed;
            this.MameLeaderboardVisibility = Visibility.Collapsed;
            this.m_Documents = new BindableCollection<GameDetailsViewModel.GameDocument>();
            // With no game, Title and PlatformReleaseDate carry prompt text and every optional
            // section is collapsed, so the panel shows only the prompt.
            if (game == null) {
                this.Title = Strings.LabelNoGameSelected;
                this.PlatformReleaseDate = Strings.LabelPleaseSelectAGame;
                this.InstalledVisibility = Visibility.Collapsed;
                this.m_PlayTimeVisibility = Visibility.Collapsed;
                this.DeveloperVisibility = Visibility.Collapsed;
                this.m_PublisherVisibility = Visibility.Collapsed;
                this.m_WikipediaUrlVisibility = Visibility.Collapsed;
                this.m_VideoUrlVisibility = Visibility.Collapsed;
                this.m_MaxPlayersVisibility = Visibility.Collapsed;
                this.m_ReleaseTypeVisibility = Visibility.Collapsed;
                this.ReleaseDateVisibility = Visibility.Collapsed;
                this.NoAchievementsAvailableVisibility = Visibility.Collapsed;
                this.m_FanartVisibility = Visibility.Collapsed;
                this.m_ScreenshotsVisibility = Visibility.Collapsed;
                this.m_DatesVisibility = Visibility.Collapsed;
                this.NotesVisibility = Visibility.Collapsed;
                this.m_VideoVisibility = Visibility.Collapsed;
                this.m_StarRatingVisibility = Visibility.Collapsed;
                this.PlayCountVisibility = Visibility.Collapsed;
                this.LastPlayedVisibility = Visibility.Collapsed;
                this.m_FileVisibility = Visibility.Collapsed;
                this.m_PortableVisibility = Visibility.Collapsed;
                this.m_SourceVisibility = Visibility.Collapsed;
                this.m_StatusVisibility = Visibility.Collapsed;
                this.m_RegionVisibility = Visibility.Collapsed;
                this.m_PlayModeVisibility = Visibility.Collapsed;
                this.m_SeriesVisibility = Visibility.Collapsed;
                this.m_GenresVisibility = Visibility.Collapsed;
                this.m_RatingVisibility = Visibility.Collapsed;
                // The four suggestion loading indicators are collapsed together through one
                // chained assignment.
                this.m_SimilarGamesLoadingVisibility = this.m_RecommendedGamesLoadingVisibility = this.m_PossiblePortsLoadingVisibility = this.m_SuggestionsLoadingVisibility = Visibility.Collapsed;
                // Command availability depends on the selected game, so a requery is posted at
                // Input priority on the dispatcher to refresh any bound buttons after the empty
                // state is set.
                Threading.Invoke((Action)(() => {
                    CommandManager.InvalidateRequerySuggested();
                }), DispatcherPriority.Input);
            }
            else {
                // nullable is shared by the GOG branch and the later Installed metadata step as
                // scratch space for reading game.Installed.
                bool? nullable;
                string steamAppId;
                // Store checks run in a fixed order: Steam, then GOG, then Epic, then Uplay. Only
                // the first matching id updates game.Installed, and that result overwrites
                // whatever value the game held before. If none match, Installed is left unchanged.
                if (game.HasSteamAppId(out steamAppId, false)) {
                    game.Installed = new bool?(Integrations.Steam.AppIsInstalled(steamAppId));
                }
                else if (!string.IsNullOrWhiteSpace(game.GogAppId)) {
                    game.Installed = new bool?(Integrations.Gog.Gog.IsGameInstalled(game));
                    nullable = game.Installed;
                    // GetValueOrDefault treats an unknown installed state as not installed. The
                    // application path is filled from GOG only when the game is installed and has
                    // no path yet, so an existing path is never overwritten.
                    if (nullable.GetValueOrDefault() && string.IsNullOrWhiteSpace(game.ApplicationPath))
                        game.ApplicationPath = Integrations.Gog.Gog.GetGameApplicationPath(game.GogAppId);
                }
                else {
                    string epicId;
                    string uplayId;
                    // Epic and Uplay are checked by looking up the id among the ids reported as
                    // installed, instead of asking about one game.
                    if (game.HasEpicGamesId(out epicId, false))
                        game.Installed = new bool?(((IEnumerable<string>)Integrations.EpicGames.Epic.GetInstalledGameIds()).Contains<string>(epicId));
                    else if (game.HasUplayGameId(out uplayId, false))
                        game.Installed = new bool?(Integrations.Uplay.Uplay.GetInstalledIds().ContainsKey(uplayId));
                }
                // These hooks are static and are set only while unset, so they stay bound to the
                // first instance that assigned them. Later instances do not replace them.
                if (GameSuggestion.GameContextMenuFunc == null) {
                    GameSuggestion.GameContextMenuFunc = new Func<GameBase, ContextMenu>(this.GetSuggestedGameContextMenu);
                    GameSuggestion.GameDoubleClickAction = new Action<GameBase>(this.OnSuggestedGameDoubleClick);
                }
                this.SimilarGamesVisibility = Visibility.Visible;
                this.PossiblePortsVisibility = Visibility.Visible;
                // The scrollbar follows the main window's setting: Auto when enabled, otherwise
                // Hidden, which keeps scrolling possible but hides the bar.
                this.ScrollBarVisibility = App.MainViewModel.ShowScrollBar ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
                this.m_PlayVisibility = Visibility.Visible;
                this.m_FavoriteVisibility = Visibility.Visible;
                this.EditVisibility = Visibility.Visible;
                this.Title = this.GetTitleText(game);
                this.PlatformReleaseDate = this.GetPlatformReleaseDateText(game);
                this.m_DeveloperPublisherLine = game.GetDeveloperPublisherLine();
                // The platform row is added whenever its setting is on, even if the platform text
                // is empty, unlike the rows below that also require a non-blank value.
                if (Root.DataManager.Settings.ShowDetailPlatform) {
                    this.m_Platform = new HeaderValuesPair(Strings.LabelPlatform, game.Platform, FilterTypes.Platform);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.m_Platform);
                }
                // Each metadata row below follows the same rule. When its setting is on and the
                // value is present, a HeaderValuesPair is created and appended; otherwise its
                // visibility is collapsed. The append order here becomes the display order of
                // VisibleMetadata.
                if (Root.DataManager.Settings.ShowDetailDeveloper && !string.IsNullOrWhiteSpace(game.Developer)) {
                    this.Developer = new HeaderValuesPair(Strings.LabelDeveloperPair, game.Developer, FilterTypes.Developer);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Developer);
                }
                else
                    this.DeveloperVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailPublisher && !string.IsNullOrWhiteSpace(game.Publisher)) {
                    this.m_Publisher = new HeaderValuesPair(Strings.LabelPublisherColon, game.Publisher, FilterTypes.Publisher);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Publisher);
                }
                else
                    this.m_PublisherVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailRating && !string.IsNullOrWhiteSpace(game.Rating)) {
                    this.m_Rating = new HeaderValuesPair(Strings.LabelRating, game.Rating, FilterTypes.Rating);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Rating);
                }
                else
                    this.m_RatingVisibility = Visibility.Collapsed;
                // Genres are tested by count, not by text, and are joined into one string by
                // GetGenresString.
                if (Root.DataManager.Settings.ShowDetailGenres && game.Genres.Count != 0) {
                    this.m_Genres = new HeaderValuesPair(Strings.LabelGenreColon, game.GetGenresString(true), FilterTypes.Genre);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Genres);
                }
                else
                    this.m_GenresVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailSeries && !string.IsNullOrWhiteSpace(game.Series)) {
                    this.m_Series = new HeaderValuesPair(Strings.LabelSeries, game.Series, FilterTypes.Series);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Series);
                }
                else
                    this.m_SeriesVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailPlayMode && !string.IsNullOrWhiteSpace(game.PlayMode)) {
                    this.m_PlayMode = new HeaderValuesPair(Strings.LabelPlayMode, game.PlayMode, FilterTypes.PlayMode);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.PlayMode);
                }
                else
                    this.m_PlayModeVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailRegion && !string.IsNullOrWhiteSpace(game.Region)) {
                    this.m_Region = new HeaderValuesPair(Strings.LabelRegion, game.Region, FilterTypes.Region);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Region);
                }
                else
                    this.m_RegionVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailStatus && !string.IsNullOrWhiteSpace(game.Status)) {
                    this.m_Status = new HeaderValuesPair(Strings.LabelStatus, game.Status, FilterTypes.Status);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Status);
                }
                else
                    this.m_StatusVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailSource && !string.IsNullOrWhiteSpace(game.Source)) {
                    this.m_Source = new HeaderValuesPair(Strings.LabelSource, game.Source, FilterTypes.Source);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Source);
                }
                else
                    this.m_SourceVisibility = Visibility.Collapsed;
                // Portable is a plain bool, so when its setting is on it always shows Yes or No.
                if (!Root.DataManager.Settings.ShowDetailPortable)
                    this.m_PortableVisibility = Visibility.Collapsed;
                else {
                    this.m_Portable = new HeaderValuesPair(Strings.LabelPortable, game.Portable ? Strings.ValueYes : Strings.ValueNo, FilterTypes.Portable);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Portable);
                }
                // Installed is three-state. It is shown as Yes or No only when known; an unknown
                // value collapses the row even if the setting is on.
                if (!Root.DataManager.Settings.ShowDetailInstalled)
                    this.InstalledVisibility = Visibility.Collapsed;
                else if (game.Installed.HasValue) {
                    nullable = game.Installed;
                    this.Installed = new HeaderValuesPair(Strings.LabelInstalled, nullable.Value ? Strings.ValueYes : Strings.ValueNo, FilterTypes.Installed);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.Installed);
                }
                else
                    this.InstalledVisibility = Visibility.Collapsed;
                // Path.GetFileName can throw for a path with invalid characters. Such a failure is
                // logged as ignored and the file row is hidden, so it cannot stop the rest of the
                // constructor.
                try {
                    if (Root.DataManager.Settings.ShowDetailFileName && !string.IsNullOrWhiteSpace(game.ApplicationPath)) {
                        this.m_File = new HeaderValuesPair(Strings.LabelFileColon, System.IO.Path.GetFileName(game.ApplicationPath));
                        ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.m_File);
                    }
                    else
                        this.m_FileVisibility = Visibility.Collapsed;
                }
                catch (Exception ex) {
                    Root.Logging?.PublishIgnoredException(ex);
                    this.m_FileVisibility = Visibility.Collapsed;
                }
                if (!Root.DataManager.Settings.ShowDetailLastPlayed)
                    this.LastPlayedVisibility = Visibility.Collapsed;
                else {
                    // A missing last-played date shows the localized Never text; otherwise the
                    // short date and short time are joined with a space in the current culture.
                    string str = game.LastPlayedDate.HasValue ? game.LastPlayedDate.Value.ToShortDateString() + " " + game.LastPlayedDate.Value.ToShortTimeString() : Strings.ValueNever;
                    this.LastPlayed = new HeaderValuesPair(Strings.LabelLastPlayed, str);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.LastPlayed);
                }
                if (!Root.DataManager.Settings.ShowDetailPlayCount)
                    this.PlayCountVisibility = Visibility.Collapsed;
                else {
                    // The play count is always shown when enabled, including zero.
                    this.PlayCount = new HeaderValuesPair(Strings.LabelPlayCount, game.PlayCount.ToString((IFormatProvider)CultureInfo.CurrentCulture));
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.PlayCount);
                }
                if (!Root.DataManager.Settings.ShowDetailPlayTime)
                    this.m_PlayTimeVisibility = Visibility.Collapsed;
                else {
                    // PlayTime is split into whole hours, minutes and seconds by integer division.
                    // For example, 3725 gives 1 hour, a remainder of 125, then 2 minutes and 5
                    // seconds, shown as 1h 02m 05s. Hours are not padded or capped, so 100 hours
                    // prints as 100h.
                    int playTime1 = game.PlayTime;
                    int num1 = playTime1 / 3600;
                    int playTime2 = playTime1 - num1 * 3600;
                    int num2 = playTime2 / 60;
                    int num3 = playTime2 - num2 * 60;
                    this.m_PlayTime = new HeaderValuesPair(Strings.LabelPlayTimeColon, string.Format("{0}h {1:D2}m {2:D2}s", (object)num1, (object)num2, (object)num3));
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.PlayTime);
                }
                // The Wikipedia URL is trimmed and stored on its own field, not added to
                // VisibleMetadata, so it is rendered apart from the metadata rows.
                if (Root.DataManager.Settings.ShowDetailWikipediaUrl && !string.IsNullOrWhiteSpace(game.WikipediaUrl))
                    this.m_WikipediaUrl = game.WikipediaUrl?.Trim() ?? string.Empty;
                else
                    this.m_WikipediaUrlVisibility = Visibility.Collapsed;
                // The release date shows only the date part, in the current culture's short
                // format.
                if (Root.DataManager.Settings.ShowDetailReleaseDate && game.ReleaseDate.HasValue) {
                    this.ReleaseDate = new HeaderValuesPair(Strings.LabelReleaseDateColon, game.ReleaseDate.Value.ToShortDateString());
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.ReleaseDate);
                }
                else
                    this.ReleaseDateVisibility = Visibility.Collapsed;
                if (Root.DataManager.Settings.ShowDetailReleaseType && !string.IsNullOrWhiteSpace(game.ReleaseType))
                {
                    // ReleaseType is already a string, so the culture-aware ToString call returns
                    // the same text.
                    this.m_ReleaseType = new HeaderValuesPair(Strings.LabelReleaseTypeColon, game.ReleaseType.ToString((IFormatProvider)CultureInfo.CurrentCulture), FilterTypes.ReleaseType);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.ReleaseType);
                }
                else
                    this.m_ReleaseTypeVisibility = Visibility.Collapsed;
                // Max players is shown only when it has a value; zero still counts as a value and
                // is displayed.
                if (Root.DataManager.Settings.ShowDetailMaxPlayer && game.MaxPlayers.HasValue)
                {
                    this.m_MaxPlayers = new HeaderValuesPair(Strings.LabelMaxPlayersColon, game.MaxPlayers.Value.ToString((IFormatProvider)CultureInfo.CurrentCulture), FilterTypes.MaxPlayers);
                    ((Collection<HeaderValuesPair>)this.VisibleMetadata).Add(this.MaxPlayers);
                }
                else
                    this.m_MaxPlayersVisibility = Visibility.Collapsed;
                // Custom fields are sorted in place on the game first, so the filtered, projected
                // rows keep that order when appended after all built-in rows.
                if (Root.DataManager.Settings.ShowDetailCustomFields)
                {
                    game.SortCustomFields();
                    this.m_CustomFields = ((IEnumerable<CustomField>)game.CustomFields).Where<CustomField>(IsCustomFieldVisible).Select<CustomField, HeaderValuesPair>(CreateCustomFieldPair).ToArray<HeaderValuesPair>();
                    this.VisibleMetadata.AddRange((IEnumerable<HeaderValuesPair>)this.CustomFields);
                }
                else
                    this.m_CustomFields = new HeaderValuesPair[0];
                // The video URL is trimmed and kept outside VisibleMetadata, like the Wikipedia
                // URL.
                if (Root.DataManager.Settings.ShowDetailVideoUrl && !string.IsNullOrWhiteSpace(game.VideoUrl))
                    this.m_VideoUrl = game.VideoUrl.Trim();
                else
                    this.m_VideoUrlVisibility = Visibility.Collapsed;
                // Ratings at or below 0.01 count as unrated and display the None text. The tooltip
                // combines the local rating, the community rating and the community vote count.
                if (!Root.DataManager.Settings.ShowDetailStarRating)
                    this.m_StarRatingVisibility = Visibility.Collapsed;
                else {
                    string str1 = !(game.StarRatingFloat > 0.01) ? Strings.ValueNone : game.StarRatingFloat.ToString("0.##", (IFormatProvider)CultureInfo.CurrentCulture);
                    string str2 = !(game.CommunityStarRating > 0.01) ? Strings.ValueNone : game.CommunityStarRating.ToString("0.##", (IFormatProvider)CultureInfo.CurrentCulture);
                    string str3 = game.CommunityStarRatingTotalVotes.ToString((IFormatProvider)CultureInfo.CurrentCulture);
                    this.StarRatingText = string.Format((IFormatProvider)CultureInfo.CurrentCulture, Strings.LabelStarRatingToolTip, (object)str1, (object)str2, (object)str3);
                    // Without a local rating the stars show CommunityOrLocalStarRating and
                    // m_IsCommunityStarRating is set. With a local rating above 0.01 the stars
                    // show it and the flag stays at its default.
                    if (game.StarRatingFloat <= 0.01)
                    {
                        this.StarRatingValue = game.CommunityOrLocalStarRating;
                        this.m_IsCommunityStarRating = true;
                    }
                    else
                        this.StarRatingValue = game.StarRatingFloat;
                }
                // The video section needs both the setting and a resolvable full path; an empty
                // resolved path collapses it.
                if (!Root.DataManager.Settings.ShowDetailsVideo)
                    this.m_VideoVisibility = Visibility.Collapsed;
                else {
                    this.m_VideoPath = FileHelper.GetFullPath(game.GetVideoPath(false), (string)null);
                    if (string.IsNullOrEmpty(this.m_VideoPath))
                        this.m_VideoVisibility = Visibility.Collapsed;
                }
                // Notes use IsNullOrEmpty rather than IsNullOrWhiteSpace, so notes made only of
                // whitespace still show the section.
                if (Root.DataManager.Settings.ShowDetailNotes && !string.IsNullOrEmpty(game.Notes))
                    this.Notes = game.Notes;
                else
                    this.NotesVisibility = Visibility.Collapsed;
                // The added and modified dates are formatted into one localized message rather
                // than separate rows.
                if (!Root.DataManager.Settings.ShowDetailDates)
                    this.m_DatesVisibility = Visibility.Collapsed;
                else
                    this.m_DatesText = string.Format((IFormatProvider)CultureInfo.CurrentCulture, Strings.MessageAddedOnModified, (object)game.DateAdded.ToShortDateString(), (object)game.DateModified.ToShortDateString());
                // Screenshots load only when the sidebar setting is on, and an empty result hides
                // the section.
                if (!Root.DataManager.Settings.ShowSidebarScreenshots)
                    this.m_ScreenshotsVisibility = Visibility.Collapsed;
                else {
                    this.m_ScreenshotImages = game.GetAllScreenshotImages();
                    if (this.ScreenshotImages?.Length == 0)
                        this.m_ScreenshotsVisibility = Visibility.Collapsed;
                }
                if (!Root.DataManager.Settings.ShowSidebarFanart)
                    this.m_FanartVisibility = Visibility.Collapsed;
                else {
                    // Fanart is gathered from the image files in the "Fanart - Background"
                    // category; an empty result hides the section.
                    this.m_FanartImages = game.GetImageFilePaths("Fanart - Background");
                    if (this.FanartImages?.Length == 0)
                        this.m_FanartVisibility = Visibility.Collapsed;
                }
                // The game's own manual is listed only when its path, resolved to a full path,
                // exists on disk. It is always added before any manuals from additional
                // applications.
                string manualPath = game.GetManualPath();
                if (!string.IsNullOrWhiteSpace(manualPath) && System.IO.File.Exists(FileHelper.GetFullPath(manualPath)))
                    ((Collection<GameDetailsViewModel.GameDocument>)this.Documents).Add(new GameDetailsViewModel.GameDocument(this.Game));
                // Additional applications marked as manuals are listed as documents in their
                // collection order, with no check that their files exist.
                foreach (AdditionalApplication additionalApplication in ((GameBase)this.Game).AdditionalApplications.Cast<AdditionalApplication>()) {
                    if (additionalApplication.IsManual())
                        ((Collection<GameDetailsViewModel.GameDocument>)this.Documents).Add(new GameDetailsViewModel.GameDocument(this.Game, additionalApplication));
                }
                // Extended details are queued through Threading.Queue rather than loaded inline,
                // so the constructor returns before they are ready.
                Threading.Queue((Action)(() => this.LoadExtendedDetails()));
                // Visual setup needs the background brush and is posted to the dispatcher at Input
                // priority, so it runs after construction completes.
                Threading.Invoke((Action)(() => this.InitializeVisuals(backgroundBrush)), DispatcherPriority.Input);
                // For each suggestion kind, a non-blank XML string in settings builds a custom
                // GameSuggester; otherwise the matching default factory is used. Only the similar,
                // recommended and port suggesters are created here.
                this.m_SimilarGames = string.IsNullOrWhiteSpace(Root.DataManager.Settings.SimilarGamesXmlString) ? GameSuggester.GetSimilarGamesDefault((GameBase)this.Game) : new GameSuggester((GameBase)this.Game, Root.DataManager.Settings.SimilarGamesXmlString);
                this.m_RecommendedGames = string.IsNullOrWhiteSpace(Root.DataManager.Settings.RecommendedGamesXmlString) ? GameSuggester.GetRecommendedGamesDefault((GameBase)this.Game) : new GameSuggester((GameBase)this.Game, Root.DataManager.Settings.RecommendedGamesXmlString);
                this.m_PossiblePorts = string.IsNullOrWhiteSpace(Root.DataManager.Settings.PossiblePortsXmlString) ? GameSuggester.GetPossiblePorts((GameBase)this.Game) : new GameSuggester((GameBase)this.Game, Root.DataManager.Settings.PossiblePortsXmlString);
            }
        }

        /// <summary>
        /// Used as the static GameSuggestion double-click hook. Only items that are actually Game
        /// instances are handled, and anything else is ignored. Showing the game is deferred
        /// through the priority queue instead of running inside the click handler.
        /// </summary>
        private void OnSuggestedGameDoubleClick(GameBase gameBase)
        {
            Game suggestedGame = gameBase as Game;
            if (suggestedGame != null)
                Threading.PriorityQueue((Action)(() => ShowSuggestedGame(suggestedGame)));
        }
    }
}
