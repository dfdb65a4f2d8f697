/*
 * Edits the Steam account name, Steam API key and the achievement-warning flag for an options
 * page. The constructor copies them from Root.DataManager.Settings, and only Save writes them
 * back. Until then the edits live in private fields, so they can be compared with the stored
 * settings. The constructor also hooks two handlers: one keeps the warning flag in step when it
 * changes elsewhere, and the other guards an achievement scan against unsaved credentials.
 * ScanLibrary starts a scan through an AchievementScanner once CheckAchievementScan allows it.
 */
using System;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using ValtaLor.Writers;
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsSteamPageViewModel : OptionsPageViewModelBase
    {

        public OptionsSteamPageViewModel(string title)
            : base(title)
        {
            SteamProfile = Root.DataManager.Settings.SteamUserName;
            SteamApiKey = Root.DataManager.Settings.SteamApiKey;
            _disableCheevoWarnings = Root.DataManager.Settings.DisableCheevoWarnings;

            OnDisableCheevoWarningChanged += HandleDisableCheevoWarningChanged;
            OnBeforeAchievementScan += HandleBeforeAchievementScan;
        }

        #region DisableCheevoWarnings

        private bool _disableCheevoWarnings;
        
        /// <summary>
        /// The getter reads the field directly, and the setter goes through
        /// SetDisableCheevoWarning. Apart from the constructor, this class changes the field only
        /// in HandleDisableCheevoWarningChanged.
        /// </summary>
        public bool DisableCheevoWarnings
        {
            get { return _disableCheevoWarnings; }
            set { SetDisableCheevoWarning(value); }
        }

        public string DisableCheevoWarningsLabel
        {
            get { return Strings.LabelDisableAchievementWarnings; }
        }
        #endregion
        
        public string ScanNowLabel
        {
            get { return Strings.LabelScanNow; }
        }

        public string ScanMessage
        {
            get { return Strings.MessageSteamAchievementsScan; }
        }

        public string SteamProfileUrlLabel
        {
            get { return Strings.LabelSteamCustomUrlInstructions; }
        }

        public string SteamProfileUrlPrefixLabel
        {
            get { return "http://steamcommunity.com/id/"; }
        }

        #region SteamProfile

        private string _steamProfile;
        
        public string SteamProfile
        {
            get { return _steamProfile; }
            set { _steamProfile = value; }
        }

        #endregion

        public string SteamApiKeyInstructionLabel
        {
            get { return Strings.LabelSteamApiKeyInstructions; }
        }

        public string SteamApiKeyLink
        {
            get { return "http://steamcommunity.com/dev/apikey"; }
        }

        public string SteamApiKeyLabel
        {
            get { return Strings.LabelApiKey; }
        }

        #region SteamApiKey

        private string _steamApiKey;
        
        public string SteamApiKey
        {
            get { return _steamApiKey; }
            set { _steamApiKey = value; }
        }

        #endregion

        /// <summary>
        /// The two setters raise no change notification, so both notifications are raised here for
        /// bound views to show the cleared values. The stored settings stay unchanged until Save.
        /// </summary>
        public void ClearCredentials()
        {
            SteamProfile = string.Empty;
            SteamApiKey = string.Empty;
            NotifyOfPropertyChange(() => SteamApiKey);
            NotifyOfPropertyChange(() => SteamProfile);
        }

        /// <summary>
        /// value arrives as whether the scan may go ahead and is written back to cancel it. When it
        /// is already false, nothing happens. If the edited name or key differs from the stored
        /// one, the user is asked. The comparison is ordinal, and null and empty count as
        /// different. Any answer but Yes cancels the scan. Yes saves all three values first, so the
        /// stored settings match the fields before the scan goes on.
        /// </summary>
        private void HandleBeforeAchievementScan(ref bool value)
        {
            if (value)
            {
                if (!(string.Equals(Root.DataManager.Settings.SteamUserName, SteamProfile) && string.Equals(Root.DataManager.Settings.SteamApiKey, SteamApiKey)))
                {
                    if (MessageBoxManager.PromptYesNo(Strings.MessageSteamUnsavedChanges, MessageBoxResult.No) != MessageBoxResult.Yes)
                    {
                        value = false;
                        return;
                    }
                    Save();
                }
            }
        }

        private void HandleDisableCheevoWarningChanged(bool value)
        {
            _disableCheevoWarnings = value;
            NotifyOfPropertyChange(() => DisableCheevoWarnings);
        }

        public override void Save()
        {
            Root.DataManager.Settings.SteamUserName = SteamProfile;
            Root.DataManager.Settings.SteamApiKey = SteamApiKey;
            Root.DataManager.Settings.DisableCheevoWarnings = _disableCheevoWarnings;
        }

        /// <summary>
        /// A scanner is created and OnSelect called on it only when CheckAchievementScan returns
        /// true.
        /// </summary>
        public void ScanLibrary()
        {
            if (CheckAchievementScan())
            {
                AchievementScanner writer = new AchievementScanner(null, false);
                writer.OnSelect();
            }
        }
    }
}
