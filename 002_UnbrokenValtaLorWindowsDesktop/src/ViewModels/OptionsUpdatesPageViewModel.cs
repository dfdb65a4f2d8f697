/*
 * Edits the update-check, background-download and beta-release settings for an options page. The
 * constructor copies them from Root.DataManager.Settings through setters that raise change
 * notifications, so bound controls refresh on every assignment. Save copies the three values back.
 */
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsUpdatesPageViewModel : OptionsPageViewModelBase
    {
        #region CheckForUpdatesOnStartup

        private bool _checkForUpdatesOnStartup;
        
        public bool CheckForUpdatesOnStartup
        {
            get { return _checkForUpdatesOnStartup; }
            set
            {
                _checkForUpdatesOnStartup = value;
                // Notifying on every set lets a bound view redraw even when the value is assigned
                // from code, as the constructor does.
                NotifyOfPropertyChange(() => CheckForUpdatesOnStartup);
            }
        }

        public string CheckForUpdatesOnStartupLabel
        {
            get { return Strings.LabelCheckForUpdatesOnStartup; }
        }

        public string CheckForUpdatesOnStartupMessage
        {
            get { return Strings.LabelCheckForUpdatesOnStartupMessage; }
        }

        #endregion

        #region EnableBackgroundUpdates

        private bool _enableBackgroundUpdates;
        
        public bool EnableBackgroundUpdates
        {
            get { return _enableBackgroundUpdates; }
            set
            {
                _enableBackgroundUpdates = value;
                NotifyOfPropertyChange(() => EnableBackgroundUpdates);
            }
        }

        public string EnableBackgroundUpdatesLabel
        {
            get { return Strings.LabelEnableBackgroundUpdates; }
        }
        #endregion

        #region EnableBetaReleases

        private bool _enableBetaReleases;

        public bool EnableBetaReleases
        {
            get { return _enableBetaReleases; }
            set
            {
                _enableBetaReleases = value;
                NotifyOfPropertyChange(() => EnableBetaReleases);
            }
        }

        public string EnableBetaReleasesLabel
        {
            get { return Strings.LabelEnableBetaReleases; }
        }

        public string EnableBetaReleasesMessage
        {
            get { return Strings.LabelEnableBetaReleasesMessage; }
        }

        #endregion

        public OptionsUpdatesPageViewModel()
            : base(Strings.LabelUpdates)
        {
            // CheckForUpdates is nullable, and an unset value reads as true. So with no stored
            // choice, the startup check option shows as ticked.
            CheckForUpdatesOnStartup = Root.DataManager.Settings.CheckForUpdates.GetValueOrDefault(true);
            EnableBackgroundUpdates = Root.DataManager.Settings.BackgroundUpdateDownloads;
            EnableBetaReleases = Root.DataManager.Settings.BetaUpgrades;
        }

        public override void Save()
        {
            // The plain bool converts to a non-null value, so after any Save the stored setting
            // holds an explicit true or false instead of null.
            Root.DataManager.Settings.CheckForUpdates = CheckForUpdatesOnStartup;
            Root.DataManager.Settings.BackgroundUpdateDownloads = EnableBackgroundUpdates;
            Root.DataManager.Settings.BetaUpgrades = EnableBetaReleases;
        }
    }
}
