/*
 * Serves as the last page of the manual Android export path: it marks the wizard as finishing,
 * hides Cancel, labels Next as Finish, and can open the package folder.
 */
using System.Diagnostics;
using System.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidManualFinishWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly ExportToAndroidPackageFolderWizardPageViewModel m_PackageFolderModel;

        public string PackageCreatedAndReadyLabel
        {
            get { return Strings.LabelPackageCreatedAndReady; }
        }

        public string PackageFolderContainsLabel
        {
            get { return Strings.LabelPackageFolder; }
        }

        public string OpenExportPackageFolderLabel
        {
            get { return Strings.LabelOpenExportPackageFolder; }
        }

        public ExportToAndroidManualFinishWizardPageViewModel(ExportToAndroidPackageFolderWizardPageViewModel packageFolderModel)
        {
            Title = Strings.LabelReadyForManualExport;
            NextButtonLabel = Strings.LabelFinish;
            ShowCancelButton = false;
            IsFinish = true;
            // The package folder page is held rather than its path, so OpenFolder reads the
            // current FolderPath each time it is called.
            m_PackageFolderModel = packageFolderModel;
        }

        public override bool Validate()
        {
            return true;
        }

        public override void OnActivated()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public void OpenFolder()
        {
            // Starts Windows Explorer with the folder path as its argument, so Explorer opens on
            // that folder.
            Process.Start("explorer.exe", m_PackageFolderModel.FolderPath);
        }
    }
}
