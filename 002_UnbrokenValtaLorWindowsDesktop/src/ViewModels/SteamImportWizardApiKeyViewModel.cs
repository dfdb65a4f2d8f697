/*
 * Collects the Steam Web API key for the import wizard. The key is prefilled from saved settings
 * and edited through the bound ApiKey property. Validate rejects a blank key and otherwise writes
 * it back to settings. A command opens the Steam page where a key can be requested, and the lookup
 * page later reads ApiKey from this page through the wizard view model.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class SteamImportWizardApiKeyViewModel : WizardPageViewModelBase
    {

        //==================================================================================================================

        #region Private Fields

        string m_ApiKey;

        #endregion

        //==================================================================================================================

        #region Public Properties

        //==================================================================================================================
        public string ApiKey
        {
            get { return m_ApiKey; }
            set
            {
                m_ApiKey = value;
                // Notifying lets the bound text box show values set from code, such as the prefill
                // done in the constructor.
                NotifyOfPropertyChange(() => ApiKey);
            }
        }

        //==================================================================================================================
        public ICommand ApiKeyCommand
        {
            // A new command object is built on every read of the property; each one opens
            // ApiKeyUrl.
            get { return new ActionCommand(SteamApiKeyCommandClick); }
        }

        //==================================================================================================================
        public string ApiKeyLabel
        {
            get { return Strings.LabelApiKey; }
        }

        //==================================================================================================================
        public string ApiKeyUrl
        {
            // Also used by SteamApiKeyCommandClick, so changing it changes where the button leads.
            get { return "http://steamcommunity.com/dev/apikey/"; }
        }

        //==================================================================================================================
        public string PageContent1
        {
            get { return Strings.LabelImportFromSteamApiPageContent1; }
        }

        //==================================================================================================================
        public string PageContent2
        {
            get { return Strings.LabelImportFromSteamApiPageContent2; }
        }

        #endregion

        //==================================================================================================================

        #region Public Constructors

        //==================================================================================================================
        public SteamImportWizardApiKeyViewModel()
        {

            Title = Strings.LabelWhatIsYourSteamApiKey;
            // Each null-conditional step falls back to an empty string, so ApiKey is never null
            // after construction, even when no settings are loaded.
            ApiKey = Root.DataManager?.Settings?.SteamApiKey ?? string.Empty;

        }//SteamImportWizardApiKeyViewModel()

        #endregion

        //==================================================================================================================

        #region Public Methods

        //==================================================================================================================
        public override void OnActivated()
        {
        }

        //==================================================================================================================
        public override void OnCancelled()
        {
        }

        //==================================================================================================================
        public override void OnDeactivated()
        {
        }

        //==================================================================================================================
        public override bool Validate()
        {

            // Whitespace-only input counts as missing. The user gets an error box, focus moves to
            // the first text box in the view, and returning false keeps the wizard on this page.
            if (string.IsNullOrWhiteSpace(ApiKey))
            {

                MessageBoxManager.ShowError(this.WizardViewModel.Window, Strings.ErrorPleaseSpecifySteamApiKey);
                // When no text box is found, FirstOrDefault yields null and the Focus call is
                // skipped.
                var tbox = FindVisualChildren<TextBox>(View);
                tbox?.FirstOrDefault()?.Focus();

                return false;
            }

            // The key is stored exactly as entered, without Trim, and only when settings exist;
            // Validate returns true either way.
            if (Root.DataManager?.Settings != null)
                Root.DataManager.Settings.SteamApiKey = ApiKey;

            return true;

        }//Validate()

        #endregion

        //==================================================================================================================

        #region Steam Button

        //==================================================================================================================
        void SteamApiKeyCommandClick()
        {
            // Opens the same address that ApiKeyUrl exposes to the view.
            Root.OpenWebLink(ApiKeyUrl);
        }

        #endregion

    }//SteamImportWizardApiKeyViewModel

}//Unbroken.ValtaLor.Windows.Desktop.ViewModels
