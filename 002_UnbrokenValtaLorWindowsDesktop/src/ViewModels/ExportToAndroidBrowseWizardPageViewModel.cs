using System.IO;
using System.Windows.Forms;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>Export to Android: the folder of the device (or its storage card) that the package is copied into.</summary>
    public class ExportToAndroidBrowseWizardPageViewModel : WizardPageViewModelBase
    {
        private string m_FolderPath;

        public ExportToAndroidBrowseWizardPageViewModel()
        {
            Title = Strings.LabelWhereToPlacePackageFolder;
        }

        public string BrowseLabel => Strings.LabelBrowse;

        public string FolderPath
        {
            get => m_FolderPath;
            set
            {
                m_FolderPath = value;
                NotifyOfPropertyChange(() => FolderPath);
            }
        }

        public void Browse()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = FolderPath ?? string.Empty;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    FolderPath = dialog.SelectedPath;
                }
            }
        }

        public override bool Validate()
        {
            if (string.IsNullOrWhiteSpace(FolderPath))
            {
                MessageBoxManager.ShowError(WizardViewModel?.Window, Strings.ErrorFirstSpecifyPackageFolder);
                return false;
            }

            if (!Directory.Exists(FolderPath))
            {
                MessageBoxManager.ShowError(WizardViewModel?.Window, Strings.ErrorPackageFolderDoesNotExist);
                return false;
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
