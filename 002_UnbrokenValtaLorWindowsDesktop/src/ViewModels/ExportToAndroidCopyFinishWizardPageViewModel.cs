using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>Export to Android: the last page after the package was copied to the device.</summary>
    public class ExportToAndroidCopyFinishWizardPageViewModel : WizardPageViewModelBase
    {
        public ExportToAndroidCopyFinishWizardPageViewModel()
        {
            Title = Strings.LabelPackageCreatedAndReady;
            NextButtonLabel = Strings.LabelFinish;
            ShowBackButton = false;
            ShowCancelButton = false;
            IsFinish = true;
        }

        public override bool Validate() => true;

        public override void OnActivated()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }
    }
}
