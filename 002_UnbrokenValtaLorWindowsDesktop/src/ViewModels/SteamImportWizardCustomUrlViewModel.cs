/*
 * Collects the Steam custom URL name for the import wizard. The value starts from saved settings
 * and is bound to the view through SteamUserName. Validate rejects a blank value and otherwise
 * saves a trimmed copy to settings, and the lookup page then reads SteamUserName from this page. A
 * command opens a forum post about finding the name.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class SteamImportWizardCustomUrlViewModel : WizardPageViewModelBase
    {

        #region Private Fields
        
        string m_SteamUserName;

        #endregion

        //==================================================================================================================

        #region Public Properties

        public ICommand ForumPostCommand
        {
            get
            {
                // A fresh command is built on every read of the property.
                return new ActionCommand(() =>
                {
                    Root.OpenWebLink("https://forums.example/topic/28683-finding-your-steam-custom-url/");
                });
            }
        }

        public string ForumPostLabel
        {
            get { return Strings.LabelSteamCustomUrlForumPostRefer; }
        }

        public string PageContent
        {
            get { return Strings.LabelImportFromSteamCustomUrlContent; }
        }

        public string SteamUserName
        {
            get { return m_SteamUserName; }
            set
            {
                m_SteamUserName = value;
                // Notifying keeps the bound text box in step when the value is set from code.
                NotifyOfPropertyChange(() => SteamUserName);
            }
        }

        public string SteamUrlPrefix
        {
            // Exposed as a fixed string for the view; the page itself never reads it.
            get { return "http://steamcommunity.com/id/"; }
        }

        #endregion

        //==================================================================================================================

        #region Public Constructors

        //==================================================================================================================
        public SteamImportWizardCustomUrlViewModel()
        {
            
            Title          = Strings.LabelWhatIsYourSteamCustomUrl;
            // The field is set directly, so no change notification is raised during construction;
            // the empty-string fallback keeps the value from being null.
            m_SteamUserName = Root.DataManager?.Settings?.SteamUserName ?? string.Empty;

        }//SteamImportWizardCustomUrlViewModel()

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
        public override bool Validate()
        {

            // Whitespace-only input is rejected. Only the saved setting is trimmed: SteamUserName
            // itself keeps any surrounding spaces, and that is the value the lookup page reads.
            if (!string.IsNullOrWhiteSpace(SteamUserName))
            {
                // With no settings loaded, nothing is saved, but the page still validates.
                if (Root.DataManager?.Settings != null)
                    Root.DataManager.Settings.SteamUserName = SteamUserName.Trim();

                return true;
            }

            // On failure an error box is shown, the first text box in the view gets focus if one
            // exists, and false keeps the wizard on this page.
            MessageBoxManager.ShowError(this.WizardViewModel.Window, Strings.ErrorPleaseSpecifySteamCustomUrl);
            var tbox = FindVisualChildren<TextBox>(View);
            tbox?.FirstOrDefault()?.Focus();

            return false;

        }//Validate()

        //==================================================================================================================
        public override void OnDeactivated()
        {
        }

        #endregion

        //==================================================================================================================

    }//SteamImportWizardCustomUrlViewModel

}//Unbroken.ValtaLor.Windows.Desktop.ViewModels
