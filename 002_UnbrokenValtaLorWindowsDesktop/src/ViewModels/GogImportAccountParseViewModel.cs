/*
 * Wizard page that fetches the games owned by a public account, drops ones already known unless
 * duplicates are allowed, guesses each game's platform, and then moves the wizard on. OnActivated
 * queues ImportGames once, guarded by _IsActive, and OnCancelled sets _Cancel, which ImportGames
 * checks after the fetch and again after building the list. A null fetch result leads to a
 * no-access page, an empty list to a no-games page, and otherwise Games is filled for later pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Integrations.Gog;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportAccountParseViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Set by OnCancelled and cleared on each activation; it does not stop the fetch itself,
        /// only what happens with its result.
        /// </summary>
        private bool _Cancel;
        /// <summary>
        /// True while an import runs, so re-activating the page does not start a second one.
        /// </summary>
        private bool _IsActive;

        /// <summary>
        /// Null until an import yields at least one game; then ordered by title.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<GameData> Games { get; private set; }

        public class GameData
        {
            public string ApplicationPath { get; }
            public string GogAppId { get; }
            public bool HasAchievements { get; }
            public DateTime? LastPlayed { get; }
            public string Platform { get; }
            public int PlayTime { get; }
            public string Title { get; }

            public GameData( string appId, string platform, string title, 
                string appPath, bool hasAchievements, int playTime, DateTime? lastPlayed )
            {
                GogAppId = appId;
                Platform = platform;
                Title = title;
                ApplicationPath = appPath;
                HasAchievements = hasAchievements;
                PlayTime = playTime;
                LastPlayed = lastPlayed;
            }
        }

        public string PageContent { get { return Strings.MessageGogImportWait; } }

        public GogImportAccountParseViewModel()
        {
            Title = Strings.HeaderGogImportWait;
            ShowBackButton = false;
            ShowNextButton = false;
            Games = null;
            _IsActive = false;
            _Cancel = false;
        }
        public override void OnActivated()
        {
            // Reset before the _IsActive check, so re-entering the page while an import still runs
            // clears an earlier cancel and lets that run navigate on.
            _Cancel = false;
            if (_IsActive)
                return;
            _IsActive = true;
            Games = null;
            // Results reach the wizard only through the Threading.Invoke calls in ImportGames.
            Threading.PriorityQueue(ImportGames);
        }

        private void ImportGames()
        {
            // Uses the wizard's profile-name page when available, otherwise the saved setting.
            var importGames = Gog.GetOwnedGamesFromPublicAccount(
                this.WizardViewModel?.GetPage<GogImportProfileNameViewModel>()?.ProfileName ?? Root.DataManager.Settings.GogProfileName );
            if (_Cancel)
            {
                _IsActive = false;
                return;
            }
            if (importGames is not null)
            {
                // Only an explicit true on the options page allows duplicates; a missing page or
                // wizard counts as false.
                var importDuplicates = (this.WizardViewModel?.GetPage<GogImportCustomOptionsViewModel>()?.ImportDuplicates == true);
                var games = new List<GameData>();
                foreach (var game in importGames.OrderBy(g => g.Title))
                {
                    if (!importDuplicates && Root.DataManager.ContainsGogAppId(game.GogAppId, false))
                        continue;
                    var platform = string.Empty;
                    var searchResults = LocalDb.Search(game.Title, null, "MS-DOS", null, false, false);
                    LocalDbSearchResult? match = null;
                    var title = NamingHelper.GetTitleForComparing(game.Title);
                    foreach (var searchResult in searchResults)
                    {
                        // First pass needs an exact normalized match on the title or any alternate
                        // title; the second pass, tried only if that fails, accepts a result whose
                        // normalized title contains the game's, so a game "Foo" matches "Foo
                        // Deluxe" only when no exact "Foo" result exists.
                        if (NamingHelper.GetTitleForComparing( searchResult.Title ).Equals( title ) ||
                            ( searchResult is LocalDbSearchResult ldbResult && ldbResult.Game.AlternateTitles.Any(at => NamingHelper.GetTitleForComparing( at.Title ).Equals(title))) )
                        {
                            match = (LocalDbSearchResult)searchResult;
                            break;
                        }
                    }
                    if (match is null)
                    {
                        foreach (var searchResult in searchResults)
                        {
                            if (NamingHelper.GetTitleForComparing(searchResult.Title).Contains(title) ||
                                (searchResult is LocalDbSearchResult ldbResult && ldbResult.Game.AlternateTitles.Any(at => NamingHelper.GetTitleForComparing(at.Title).Contains(title))))
                            {
                                match = (LocalDbSearchResult)searchResult;
                                break;
                            }
                        }
                    }
                    if (match is not null)
                        platform = match.Platform;
                    // Fallback when no platform was found: a dosbox or scummvm folder directly
                    // inside the executable's folder marks the game as MS-DOS.
                    if (string.IsNullOrWhiteSpace(platform) &&
                        !string.IsNullOrWhiteSpace(game.AppPath) && Directory.Exists(Path.GetDirectoryName( game.AppPath )) )
                    {
                        if (Directory.GetDirectories(Path.GetDirectoryName(game.AppPath), "dosbox", SearchOption.TopDirectoryOnly).Length > 0 ||
                            Directory.GetDirectories(Path.GetDirectoryName(game.AppPath), "scummvm", SearchOption.TopDirectoryOnly).Length > 0)
                        {
                            platform = "MS-DOS";
                        }
                    }

                    games.Add( new GameData( appId: game.GogAppId,
                        platform: string.IsNullOrWhiteSpace(platform) ? "Windows" : platform,
                        title: game.Title,
                        appPath: game.AppPath,
                        hasAchievements: game.HasAchievements,
                        playTime: game.Playtime,
                        lastPlayed: game.LastPlayed));
                }
                // Cleared before the second cancel check so a later activation can start a fresh
                // import.
                _IsActive = false;
                if (_Cancel)
                    return;
                if( games.Count == 0 )
                {
                    Threading.Invoke(() => this.WizardViewModel?.GoToPageType(typeof(GogImportNoGamesFoundViewModel)), System.Windows.Threading.DispatcherPriority.Input);
                    return;
                }
                Games = games;
            }
            else
            {
                _IsActive = false;
                Threading.Invoke(() => this.WizardViewModel?.GoToPageType(typeof(GogImportNoAccessViewModel)), System.Windows.Threading.DispatcherPriority.Input);
                return;
            }
            // Reached only when Games holds at least one game.
            Threading.Invoke(() => this.WizardViewModel?.NextPage(), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Only sets a flag; the running fetch finishes and its result is discarded at the next
        /// check.
        /// </summary>
        public override void OnCancelled()
        {
            _Cancel = true;
        }
        public override void OnDeactivated()
        {
            
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
