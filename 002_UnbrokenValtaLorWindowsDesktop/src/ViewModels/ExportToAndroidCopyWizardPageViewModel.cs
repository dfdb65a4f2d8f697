using System.Globalization;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Export to Android: after the package is made, the user copies it by hand (manual finish page) or lets the
    /// wizard copy it to a folder of the device (browse page, then copying page).
    /// </summary>
    public class ExportToAndroidCopyWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly ExportToAndroidCreatePackageWizardPageViewModel m_CreatePackageModel;
        private bool m_IsManual = true;

        public ExportToAndroidCopyWizardPageViewModel(ExportToAndroidCreatePackageWizardPageViewModel createPackageModel)
        {
            m_CreatePackageModel = createPackageModel;
            Title = Strings.LabelPackageCreatedAndReady;
            BackButtonEnabled = false;
        }

        /// <summary>True when the user copies the package by hand (the wizard then ends on the manual finish page).</summary>
        public bool IsManual
        {
            get => m_IsManual;
            set
            {
                m_IsManual = value;
                NotifyOfPropertyChange(() => IsManual);
                NotifyOfPropertyChange(() => IsCopyToDevice);
            }
        }

        public bool IsCopyToDevice
        {
            get => !m_IsManual;
            set => IsManual = !value;
        }

        /// <summary>The size of the package, in megabytes.</summary>
        public string PackageSize => (m_CreatePackageModel.TotalBytes / (1024d * 1024d)).ToString("N1", CultureInfo.CurrentCulture) + " MB";

        public override void OnActivated()
        {
            NotifyOfPropertyChange(() => PackageSize);
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override bool Validate()
        {
            if (!IsManual)
            {
                // skip the manual finish page
                WizardViewModel?.GoToPageType(typeof(ExportToAndroidBrowseWizardPageViewModel));
                return false;
            }

            return true;
        }
    }
}
