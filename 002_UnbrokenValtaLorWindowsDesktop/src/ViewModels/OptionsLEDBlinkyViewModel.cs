/*
 * Backs the LED Blinky options page. Its four values are loaded in the constructor: three come
 * from Root.DataManager.Settings, and the screensaver flag comes from the global BigBox settings.
 * Save writes each value back to the same store it came from. The browse command fills the path
 * through OnBrowseResult.
 */
using Unbroken.ValtaLor.Windows.Desktop.Commands;

#pragma warning disable CS1591

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsLedBlinkyViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// A new command is built on every read. It starts browsing in NamingHelper.RootFolder when
        /// the path is null, empty or whitespace; otherwise it starts at FileHelper.GetFullPath of
        /// the current path.
        /// </summary>
        public BrowseFileCommand BrowseCommand =>
            new BrowseFileCommand(OnBrowseResult, Properties.Strings.LabelApplicationBrowseFilter,
                string.IsNullOrWhiteSpace(PathToLedBlinky)
                    ? NamingHelper.RootFolder
                    : FileHelper.GetFullPath(PathToLedBlinky));

        public string BrowseLabel => Properties.Strings.LabelBrowseEllipsis;

        public bool DontStartScreensaver
        {
            get => m_DontStartScreensaver;
            set
            {
                // The setters in this class raise notification on every assignment, with no
                // equality check.
                m_DontStartScreensaver = value;
                NotifyOfPropertyChange(() => DontStartScreensaver);
            }
        }

        public string DontStartScreensaverLabel => Properties.Strings.LabelLedBlinkyDontStartScreensaver;

        public bool EnableLedBlinky
        {
            get => m_EnableLedBlinky;
            set
            {
                m_EnableLedBlinky = value;
                NotifyOfPropertyChange(() => EnableLedBlinky);
            }
        }

        public string EnableLedBlinkyLabel => Properties.Strings.LabelEnableLedBlinky;

        public string PathToLedBlinky
        {
            get => m_PathToLedBlinky;
            set
            {
                m_PathToLedBlinky = value;
                NotifyOfPropertyChange(() => PathToLedBlinky);
            }
        }

        public string PathToLedBlinkyLabel => Properties.Strings.LabelPathToLedBlink;

        public bool UseAdvancedLogic
        {
            get => m_UseAdvancedLogic;
            set
            {
                m_UseAdvancedLogic = value;
                NotifyOfPropertyChange(() => UseAdvancedLogic);
            }
        }

        public string UseAdvancedLogicLabel => Properties.Strings.LabelLedBlinkyUseAdvancedLogic;

        public OptionsLedBlinkyViewModel() : base(Properties.Strings.LabelLEDBlinky)
        {
            EnableLedBlinky = Root.DataManager.Settings.EnableLedBlinky;
            PathToLedBlinky = Root.DataManager.Settings.LedBlinkyPath;
            // Unlike the other three values, this one comes from the global BigBox settings.
            DontStartScreensaver = Root.DataManager.GetGlobalBigBoxSettings().LedBlinkyDontStartScreensaver;
            UseAdvancedLogic = Root.DataManager.Settings.LedBlinkyUseAdvanced;
        }

        public override void Save()
        {
            Root.DataManager.Settings.EnableLedBlinky = EnableLedBlinky;
            // When LED Blinky is disabled, the saved path is cleared. For example, disabling with
            // the path "C:\LB\LEDBlinky.exe" saves an empty path, so turning it back on later
            // starts with no path.
            Root.DataManager.Settings.LedBlinkyPath = !EnableLedBlinky ? string.Empty : PathToLedBlinky;
            Root.DataManager.GetGlobalBigBoxSettings().LedBlinkyDontStartScreensaver = DontStartScreensaver;
            Root.DataManager.Settings.LedBlinkyUseAdvanced = UseAdvancedLogic;
        }

        private void OnBrowseResult(string path)
        {
            // The value goes through the property so that the bound path field shows the chosen
            // file.
            PathToLedBlinky = path;
        }

        private bool m_DontStartScreensaver;
        private bool m_EnableLedBlinky;
        private bool m_UseAdvancedLogic;
        private string m_PathToLedBlinky;
    }
}
