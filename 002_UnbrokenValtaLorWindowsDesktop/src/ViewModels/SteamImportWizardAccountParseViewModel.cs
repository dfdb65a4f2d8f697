/*
 * Runs the Steam lookup step of the import wizard. When the page is activated it reads the user
 * name and API key from the custom URL and API key pages and asks the Steam integration for the
 * owned games. It drops games whose app id the data manager already holds, and stores the rest,
 * sorted by name, in Games. The page then navigates by itself through the wizard view model: to
 * the next page on success, to a no-games page when nothing is left, and to the cannot-access page
 * on blank input, a null result or an exception. A wait cursor is held from activation until the
 * page is cancelled or deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using static Unbroken.ValtaLor.Windows.Integrations.Steam;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class SteamImportWizardAccountParseViewModel : WizardPageViewModelBase
    {

        //==================================================================================================================

        #region Private Fields

        bool m_Cancelled;
        /// <summary>
        /// True from OnActivated until the lookup reaches an outcome; each branch of
        /// CheckSteamAccountConnection clears it before queuing navigation, except the success
        /// branch after a cancel.
        /// </summary>
        bool m_IsBusy;
        /// <summary>
        /// Created on activation when none exists and disposed on cancel or deactivation; resetting
        /// it to null after disposal lets the next activation create a fresh one.
        /// </summary>
        WaitCursor m_BusyCursor;
        /// <summary>
        /// Keys are Steam app ids; stays null until a lookup finds at least one game not yet
        /// imported.
        /// </summary>
        IReadOnlyDictionary<int, OwnedSteamGameData> _Games;

        #endregion

        //==================================================================================================================

        #region Public Properties

        public string PageContent
        {
            get { return Strings.LabelWizardIsCheckingSteamApi; }
        }

        public IReadOnlyDictionary<int, OwnedSteamGameData> Games
        {
            get { return _Games; }
            private set { _Games = value; }
        }

        #endregion

        //==================================================================================================================

        #region Public Constructors

        //==================================================================================================================
        public SteamImportWizardAccountParseViewModel()
        {

            Title = Strings.LabelPleaseWaitWhileParsingSteam;

            // With both buttons hidden the user cannot navigate by hand, and the page moves on
            // only when the lookup ends.
            ShowBackButton = false;
            ShowNextButton = false;

        }//SteamImportWizardAccountParseViewModel()

        #endregion

        //==================================================================================================================

        #region Public Methods

        //==================================================================================================================
        public override void OnActivated()
        {
            
            // Guards against re-entry: activating the page again while a lookup is queued or
            // running does nothing, so only one request is made at a time.
            if (m_IsBusy == true)
                return;

            m_IsBusy  = true;
            // Clearing the previous result means a list from an earlier run is never visible while
            // a new lookup is pending.
            Games     = null;
            if (m_BusyCursor == null)
                m_BusyCursor = new WaitCursor();

            // The lookup is queued rather than run inline, so OnActivated returns at once; its
            // outcome comes back through the Threading.Invoke calls that pick the next page.
            Threading.PriorityQueue(CheckSteamAccountConnection);

        }//OnActivated()

        //==================================================================================================================
        public override void OnCancelled()
        {

            // m_IsBusy is left unchanged here, so a later activation is still ignored until the
            // pending lookup clears it.
            m_Cancelled = true;
            if (m_BusyCursor != null)
                m_BusyCursor.Dispose();
            m_BusyCursor = null;

        }//OnCancelled()

        //==================================================================================================================
        public override void OnDeactivated()
        {

            // Unlike OnCancelled, this leaves m_Cancelled untouched, so a lookup still pending can
            // advance the wizard.
            if (m_BusyCursor != null)
                m_BusyCursor.Dispose();
            m_BusyCursor = null;

        }//OnDeactivated()

        //==================================================================================================================
        public override bool Validate()
        {
            // Always passes, since Next is hidden and leaving the page is driven by the lookup's
            // outcome.
            return true;
        }

        #endregion

        //==================================================================================================================

        #region Private Methods

        //==================================================================================================================
        void CheckSteamAccountConnection()
        {

            try
            {

                // If either earlier page is missing, the null-conditional yields null and the
                // blank-input branch sends the user to the cannot-access page.
                var customUrlViewModel = this.WizardViewModel.GetPage<SteamImportWizardCustomUrlViewModel>();
                string steamUserName = customUrlViewModel?.SteamUserName;

                var apiKeyViewModel = this.WizardViewModel.GetPage<SteamImportWizardApiKeyViewModel>();
                string apiKey = apiKeyViewModel?.ApiKey;

                if (!string.IsNullOrWhiteSpace(steamUserName) && !string.IsNullOrWhiteSpace(apiKey))
                {

                    // A null result is treated below as an access error, and any exception thrown
                    // here falls to the catch block.
                    var ownedGames = Integrations.Steam.GetGamesForUser(steamUserName, apiKey);

                    // Keeps only games whose app id is not yet stored. Example: owned ids 10, 20
                    // and 30, with 20 already imported, leave 10 and 30. ToList forces the filter
                    // to run here, inside the try.
                    var notImportedGames = ownedGames?.Where(p => (Root.DataManager.ContainsSteamAppId(p.Key) == false)).ToList();

                    // Null only when the integration returned null, which counts as an error
                    // rather than as no games.
                    if (null == notImportedGames)
                    {
                        m_IsBusy = false;
                        Threading.Invoke(SetupErrorPage, DispatcherPriority.Input);
                    }

                    else if (notImportedGames.Count != 0)
                    {

                        var dict = new Dictionary<int, OwnedSteamGameData>();
                        // The indexer is used instead of Add, so a repeated key keeps its last
                        // entry instead of throwing.
                        foreach (var p in notImportedGames.OrderBy(p => p.Value.Name))
                            dict[p.Key] = p.Value;

                        Games = dict;
                        
                        // Games is stored even after a cancel; only the navigation is skipped.
                        if (m_Cancelled == false)
                        {
                            m_IsBusy = false;
                            Threading.Invoke(MoveToNextPage, DispatcherPriority.Input);
                        }

                    }

                    else
                    {
                        // The account has games, but every one of them is already imported, or it
                        // has none at all.
                        m_IsBusy = false;
                        Threading.Invoke(MoveNoGamesFoundPage, DispatcherPriority.Input);
                    }

                }
                else
                {
                    // Either value is blank or whitespace, or the page that supplies it was not
                    // found.
                    m_IsBusy = false;
                    Threading.Invoke(RegisterErrorPage, DispatcherPriority.Input);
                }

            }

            catch (Exception msg)
            {
                m_IsBusy = false;
                // The exception is logged and swallowed; the user sees only the cannot-access
                // page.
                Root.Logging.PublishError("Steam get games failed!");
                Root.Logging.PublishIgnoredException(msg);
                Threading.Invoke(SetsupErrorPageAndResetCounter, DispatcherPriority.Input);
            }

        }//CheckSteamAccountConnection()

        //==================================================================================================================
        void RegisterErrorPage()
        {

            WizardViewModel.GoToPageType(typeof(SteamImportCannotAccessViewModel));

        }//RegisterErrorPage()

        //==================================================================================================================
        void SetupErrorPage()
        {

            WizardViewModel.GoToPageType(typeof(SteamImportCannotAccessViewModel));

        }//SetupErrorPage()

        //==================================================================================================================
        void MoveNoGamesFoundPage()
        {

            WizardViewModel.GoToPageType(typeof(SteamImportNoGamesFoundViewModel));

        }//MoveNoGamesFoundPage()

        //==================================================================================================================
        void MoveToNextPage()
        {

            WizardViewModel.NextPage();

        }//MoveToNextPage()

        //==================================================================================================================
        void SetsupErrorPageAndResetCounter()
        {

            // Same target as RegisterErrorPage and SetupErrorPage; the three differ only in which
            // failure route queues them.
            WizardViewModel.GoToPageType(typeof(SteamImportCannotAccessViewModel));
            
        }//SetsupErrorPageAndResetCounter()

        #endregion

    }//SteamImportWizardAccountParseViewModel

}//Unbroken.ValtaLor.Windows.Desktop.ViewModels
