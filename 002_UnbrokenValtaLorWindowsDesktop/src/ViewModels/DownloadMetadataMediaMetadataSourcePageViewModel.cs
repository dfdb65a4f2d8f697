/*
 * Works out which store-priority options the metadata-source wizard page shows, and holds the
 * user's choices for them. The constructor checks once which of the four stores have IDs among the
 * given games, or across the whole library when no games are given. It exposes each result as a
 * Visibility for the view to bind to. The Ready page later reads the five boolean choices from
 * this page through the wizard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DownloadMetadataMediaMetadataSourcePageViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Each store option starts hidden and only the constructor can switch it to Visible; being
        /// readonly, the set of shown options is fixed for the page's lifetime.
        /// </summary>
        private readonly Visibility _geEpicGamesVisibility = Visibility.Collapsed;
        private readonly Visibility _geGogVisibility = Visibility.Collapsed;
        private readonly Visibility _geOriginVisibility = Visibility.Collapsed;
        private readonly Visibility _geSteamVisibility = Visibility.Collapsed;
        private bool _prioritizeEpicGames;
        private bool _prioritizeGog;
        private bool _prioritizeOrigin;
        private bool _prioritizeSteam;
        private bool _searchValtaLor;

        public bool PrioritizeEpicGames
        {
            get => _prioritizeEpicGames;
            set => _prioritizeEpicGames = value;
        }

        public string PrioritizeEpicGamesLabel => Strings.LabelPrioritizeEpicGamesMetadata;

        public Visibility PrioritizeEpicGamesVisibility => _geEpicGamesVisibility;

        public bool PrioritizeGog
        {
            get => _prioritizeGog;
            set => _prioritizeGog = value;
        }

        public string PrioritizeGogLabel => Strings.LabelPrioritizeGogMetadata;

        public Visibility PrioritizeGogVisibility => _geGogVisibility;

        public bool PrioritizeOrigin
        {
            get => _prioritizeOrigin;
            set => _prioritizeOrigin = value;
        }

        public string PrioritizeOriginLabel => Strings.LabelPrioritizeOriginMetadata;

        public Visibility PrioritizeOriginVisibility => _geOriginVisibility;

        public bool PrioritizeSteam
        {
            get => _prioritizeSteam;
            set => _prioritizeSteam = value;
        }

        public string PrioritizeSteamLabel => Strings.LabelPrioritizeSteamMetadata;

        public Visibility PrioritizeSteamVisibility => _geSteamVisibility;

        public bool SearchValtaLor
        {
            get => _searchValtaLor;
            set => _searchValtaLor = value;
        }

        public string SearchValtaLorLabel => Strings.LabelSearchForGameInfoInGamesDB;

        public DownloadMetadataMediaMetadataSourcePageViewModel(List<string> gameIds)
        {
            // An empty list is turned into null so it takes the whole-library branch below instead
            // of hiding every store option.
            if (gameIds != null && gameIds.Count == 0) gameIds = null;

            Title = Strings.LabelWhereWouldYouLikeToDownloadMetadata;

            SearchValtaLor = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;

            // IDs not present in the library are dropped; if every given ID is unknown, ids is an
            // empty list rather than null, so the loop does nothing and all four options stay
            // hidden, with no fallback to the library-wide checks.
            var ids = gameIds?.Where(g => Root.DataManager.Games.ContainsKey(g)).ToList();

            if (ids != null)
            {
                var foundSteam = false;
                var foundGog = false;
                var foundEpic = false;
                var foundOrigin = false;

                foreach (var gameId in ids)
                {
                    // Stops scanning once all four stores are seen; e.g. if game one has Steam and
                    // GOG IDs and game two has Epic and Origin IDs, the third iteration exits at
                    // once.
                    if (foundSteam && foundEpic && foundGog && foundOrigin)
                        break;

                    if (!foundSteam && Root.DataManager.Games[gameId].HasSteamAppId(out _, true))
                    {
                        _geSteamVisibility = Visibility.Visible;
                        foundSteam = true;
                    }

                    if (!foundGog && Root.DataManager.Games[gameId].HasGogAppId(out _, true))
                    {
                        _geGogVisibility = Visibility.Visible;
                        foundGog = true;
                    }

                    if (!foundEpic && Root.DataManager.Games[gameId].HasEpicGamesId(out _, true))
                    {
                        _geEpicGamesVisibility = Visibility.Visible;
                        foundEpic = true;
                    }

                    if (!foundOrigin && Root.DataManager.Games[gameId].HasOriginAppId(true))
                    {
                        _geOriginVisibility = Visibility.Visible;
                        foundOrigin = true;
                    }
                }
            }
            else
            {
                // With no selection, each option depends on whether any game in the library
                // carries that store's ID.
                if (Root.DataManager.ContainsAnySteamAppId()) _geSteamVisibility = Visibility.Visible;
                if (Root.DataManager.ContainsAnyGogAppId()) _geGogVisibility = Visibility.Visible;
                if (Root.DataManager.ContainsAnyEpicGameId()) _geEpicGamesVisibility = Visibility.Visible;
                if (Root.DataManager.ContainsAnyOriginId()) _geOriginVisibility = Visibility.Visible;
            }
        }

        public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        /// <summary>
        /// Always passes, so this page never blocks moving forward; the lifecycle hooks above have
        /// nothing to do.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
