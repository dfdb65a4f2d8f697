/*
 * Serves as the page where the user picks the folder the Android package is written to. It starts
 * on an "Android Export" folder under the app's temp path, and Browse can replace it through a
 * folder dialog. Validate decides whether the wizard may move on, showing an error otherwise. The
 * manual finish page later reads FolderPath.
 */
using System.Windows.Forms;
using Unbroken.ValtaLor.Properties;
using System.IO;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidPackageFolderWizardPageViewModel : WizardPageViewModelBase
    {
        private string m_FolderPath;
        /// <summary>
        /// Kept so Validate can recognize the default folder after the user has edited FolderPath.
        /// </summary>
        private readonly string m_TempPackageFolderPath;

        public string BrowseLabel
        {
            get { return Strings.LabelBrowse; }
        }

        public string BrowseForPackageFolderLabel
        {
            get { return Strings.LabelBrowseForPackageFolder; }
        }

        public string BrowseForPackageFolderDescriptionLabel
        {
            get { return Strings.LabelBrowseForPackageFolderDescription; }
        }

        public string FolderPath
        {
            get { return m_FolderPath; }
            set
            {
                // Skips the notification when the path doesn't change.
                if (value == m_FolderPath)
                    return;

                m_FolderPath = value;
                NotifyOfPropertyChange(() => FolderPath);
            }
        }

        public ExportToAndroidPackageFolderWizardPageViewModel()
        {
            Title = Strings.LabelWhereToPlacePackageFolder;
            FolderPath = m_TempPackageFolderPath = Path.Combine(Paths.GetTempFolderPath(), "Android Export");
        }

        public void Browse()
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                // Cancelling the dialog keeps the previous path.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    FolderPath = dlg.SelectedPath;
                }
            }
        }

        public override bool Validate()
        {
            if (string.IsNullOrEmpty(FolderPath))
            {
                MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorFirstSpecifyPackageFolder);
                return false;
            }

            // A missing default temp folder is created and accepted. Any other missing path is
            // rejected.
            if (!Directory.Exists(FolderPath))
            {
                if (FolderPath == m_TempPackageFolderPath)
                {
                    Directory.CreateDirectory(m_TempPackageFolderPath);
                    return true;
                }

                MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorPackageFolderDoesNotExist);
                return false;
            }

            // A folder that already holds a ValtaLor subfolder is rejected; for example, D:\Export
            // fails when D:\Export\ValtaLor exists. The default temp folder passes even with such
            // a subfolder.
            if (Directory.Exists(Path.Combine(FolderPath, "ValtaLor")))
            {
                if (FolderPath != m_TempPackageFolderPath)
                {
                    MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorPackageFolderContainsValtaLorFolder);
                    return false;
                }
            }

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
    }
}
