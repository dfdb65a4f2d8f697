/*
 * Asks whether games that already have metadata should be updated, and records the answer as a
 * DownloadMode that the Ready page reads when it builds the task. Each of the three answer methods
 * sets the mode and then advances the wizard.
 */
using Unbroken.ValtaLor.Windows.Processes;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DownloadMetadataMediaModeSelectPageViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// This is the value used when no choice is made, and the Ready page also falls back to
        /// NoOverwrite if this page is absent.
        /// </summary>
        private DownloadMode _downloadMode = DownloadMode.NoOverwrite;

        public string DoNotReplaceBodyLabel => Strings.MessageYesButDoNotReplaceMetadataDescription;

        public string DoNotReplaceHeaderLabel => Strings.MessageYesButDoNotReplaceMetadata;

        public string DoNotUpdateBodyLabel => Strings.MessageNoDoNotUpdateGamesDescription;

        public string DoNotUpdateHeaderLabel => Strings.MessageNoDoNotUpdateGames;

        public DownloadMode DownloadMode
        {
            get => _downloadMode;
            set => _downloadMode = value;
        }

        public string ReplaceBodyLabel => Strings.MessageYesReplaceExistingMetadataDescription;

        public string ReplaceHeaderLabel => Strings.MessageYesReplaceExistingMetadata;

        public DownloadMetadataMediaModeSelectPageViewModel()
        {
            Title = Strings.LabelWouldYouLikeToUpdateGamesWithExistingMedia;

            // Next is disabled, so the page can only be left through one of the three choice
            // methods, and each sets the mode before moving on.
            NextButtonEnabled = false;
        }

        public void DoNotReplace()
        {
            DownloadMode = DownloadMode.NoOverwrite;
            WizardViewModel?.NextPage();
        }

        public void DoNotUpdate()
        {
            DownloadMode = DownloadMode.UnmatchedGamesOnly;
            WizardViewModel?.NextPage();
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

        public void Replace()
        {
            DownloadMode = DownloadMode.RedownloadMetadata;
            WizardViewModel?.NextPage();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
