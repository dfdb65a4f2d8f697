/*
 * Backs the MAME options page: it loads two high-score flags from Root.DataManager.Settings into
 * change-notifying properties, and Save copies them back.
 */
using Unbroken.ValtaLor.Windows.Desktop.Commands;

#pragma warning disable CS1591

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsMamePageViewModel : OptionsPageViewModelBase
    {
        public OptionsMamePageViewModel(string title) : base(title)
        {
            // These assignments go through the setters, which notify only when the loaded value
            // differs from the field's default of false.
            DownloadMameCommunityLeaderboards = Root.DataManager.Settings.DownloadMameCommunityHighScores;
            UploadMameHighScores = Root.DataManager.Settings.UploadMameCommunityHighScores;
        }

        public string DownloadMameCommunityLeaderboardsLabel => Properties.Strings.LabelDownloadMameCommunityLeaderboards;

        public string UploadMameHighScoresLabel => Properties.Strings.LabelUploadMameHighScores;

        public string UploadMameDetailsLabel => Properties.Strings.LabelUploadMameDetails;

        public string Hi2TxtInfoLabel => Properties.Strings.LabelHi2TxtInfo;

        public bool DownloadMameCommunityLeaderboards
        {
            get => m_DownloadMameLeaderboards;
            set
            {
                // The equality check skips notification when the value is unchanged.
                if (m_DownloadMameLeaderboards == value) return;
                m_DownloadMameLeaderboards = value;
                NotifyOfPropertyChange(() => DownloadMameCommunityLeaderboards);
            }
        }

        public bool UploadMameHighScores
        {
            get => m_UploadMameHighScores;
            set
            {
                if (m_UploadMameHighScores == value) return;
                m_UploadMameHighScores = value;
                NotifyOfPropertyChange(() => UploadMameHighScores);
            }
        }


        /// <summary>
        /// The names differ here: DownloadMameCommunityLeaderboards is stored in
        /// DownloadMameCommunityHighScores.
        /// </summary>
        public override void Save()
        {
            Root.DataManager.Settings.DownloadMameCommunityHighScores = DownloadMameCommunityLeaderboards;
            Root.DataManager.Settings.UploadMameCommunityHighScores = UploadMameHighScores;
        }


        private bool m_DownloadMameLeaderboards;
        private bool m_UploadMameHighScores;
    }
}
