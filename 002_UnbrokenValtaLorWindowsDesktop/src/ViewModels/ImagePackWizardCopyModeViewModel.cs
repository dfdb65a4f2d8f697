/*
 * Last page of the image-pack wizard, where the user picks how existing media is handled by
 * pressing one of three choices instead of Next, which is hidden. Each choice method records a
 * DownloadMode in Mode and then advances the wizard itself. Mode is always set before NextPage is
 * called, so code that runs after the page change sees the new value.
 */
using System.Web;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Processes;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ImagePackWizardCopyModeViewModel : WizardPageViewModelBase
    {
        #region Properties

        public string DoNotReplaceBodyLabel
        {
            get { return Strings.MessageDoNotReplaceExistingMedia; }
        }

        public string DoNotReplaceHeaderLabel
        {
            get { return Strings.LabelDoNotReplaceExistingMedia; }
        }

        public string DoNotUpdateBodyLabel
        {
            get { return Strings.MessageSkipGamesWithExistingMedia; }
        }

        public string DoNotUpdateHeaderLabel
        {
            get { return Strings.LabelSkipGamesWithExistingMedia; }
        }

        /// <summary>
        /// Only DoNotReplace, DoNotUpdate and Replace assign it, so until one of them runs it holds
        /// default(DownloadMode).
        /// </summary>
        public DownloadMode Mode { get; private set; }

        public string ReplaceBodyLabel
        {
            get { return Strings.MessageReplaceExistingMedia; }
        }

        public string ReplaceHeaderLabel
        {
            get { return Strings.LabelReplaceExistingMedia; }
        }

        #endregion

        #region Constructors

        public ImagePackWizardCopyModeViewModel()
        {
            Title = Strings.LabelHowDoYouWantToApplyImagePackQuestion;
            ShowNextButton = false;
            IsFinish = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Chooses OnlyIfNoExisting. Without a wizard attached, only Mode changes and no page
        /// change happens.
        /// </summary>
        public void DoNotReplace()
        {
            Mode = DownloadMode.OnlyIfNoExisting;
            if (WizardViewModel != null) WizardViewModel.NextPage();
        }

        /// <summary>
        /// Chooses GalleryLibrary and then advances in the same way as DoNotReplace.
        /// </summary>
        public void DoNotUpdate()
        {
            Mode = DownloadMode.GalleryLibrary;
            if (WizardViewModel != null) WizardViewModel.NextPage();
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
        /// Chooses GalleryReplace and then advances in the same way as the other two choices.
        /// </summary>
        public void Replace()
        {
            Mode = DownloadMode.GalleryReplace;
            if (WizardViewModel != null) WizardViewModel.NextPage();
        }

        /// <summary>
        /// Always passes, because leaving this page goes through the three choice methods.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        #endregion
    }
}
