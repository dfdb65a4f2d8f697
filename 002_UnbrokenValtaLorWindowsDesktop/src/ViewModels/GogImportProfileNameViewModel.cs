/*
 * Wizard page that asks for a profile name, prefilled from the saved settings, and offers a
 * command that opens the account privacy settings page. Validate decides whether the page can be
 * left: any non-blank name passes, and otherwise it shows an error over the wizard window, focuses
 * the first TextBox in the view and returns false.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportProfileNameViewModel : WizardPageViewModelBase
    {
        #region Properties
        public string PrivacyUrl
        {
            get { return "https://www.gog.com/account/settings/privacy"; }
        }

        /// <summary>
        /// Builds a new ActionCommand on every read, and that command runs Action.
        /// </summary>
        public ICommand PrivacyUrlCommand
        {
            get { return new ActionCommand(Action); }
        }
        public string PageContent1
        {
            get { return Strings.LabelGogImportProfilePageContentPart1; }
        }

        public string PageContent2
        {
            get { return Strings.LabelGogImportProfilePageContentPart2; }
        }

        public string ProfileName { get; set; }

        public string ProfileNameLabel
        {
            get { return Strings.LabelProfileNameColon; }
        }

        #endregion

        #region Constructors

        public GogImportProfileNameViewModel()
        {
            Title = Strings.LabelEnterGogProfileName;
            // Falls back to an empty string so the bound field does not start as null when no name
            // was saved.
            ProfileName = Root.DataManager.Settings.GogProfileName ?? string.Empty;
        }

        #endregion

        #region Methods

        public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            // Whitespace-only input such as "  " counts as blank and fails.
            if (!string.IsNullOrWhiteSpace(ProfileName)) return true;

            MessageBoxManager.ShowError(
                WizardViewModel.Window,
                Strings.ErrorPleaseSpecifyGogProfileName);

            // View may be null or hold no TextBox, and the null-conditional calls then skip the
            // focus step instead of throwing.
            var visualChildren = FindVisualChildren<TextBox>(View);
            var firstOrDefault = visualChildren?.FirstOrDefault();
            firstOrDefault?.Focus();
        
            return false;
        }

        private void Action()
        {
            Root.OpenWebLink(PrivacyUrl);
        }
        #endregion
    }
}
