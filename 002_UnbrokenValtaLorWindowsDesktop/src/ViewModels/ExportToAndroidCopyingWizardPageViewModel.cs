using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>Export to Android: copies the package folder ("ValtaLor" in the package folder) into the chosen device folder.</summary>
    public class ExportToAndroidCopyingWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly ExportToAndroidPackageFolderWizardPageViewModel m_PackageFolderModel;
        private readonly ExportToAndroidBrowseWizardPageViewModel m_BrowseModel;
        private double m_ProgressValue;
        private double m_ProgressMax = 1;
        private string m_ProgressMessage;
        private volatile bool m_Cancelled;

        public ExportToAndroidCopyingWizardPageViewModel(ExportToAndroidPackageFolderWizardPageViewModel packageFolderModel, ExportToAndroidBrowseWizardPageViewModel browseModel)
        {
            m_PackageFolderModel = packageFolderModel;
            m_BrowseModel = browseModel;
            Title = Strings.MessageCopyingFiles;
            ShowBackButton = false;
            NextButtonEnabled = false;
        }

        public double ProgressValue
        {
            get => m_ProgressValue;
            set { m_ProgressValue = value; NotifyOfPropertyChange(() => ProgressValue); }
        }

        public double ProgressMax
        {
            get => m_ProgressMax;
            set { m_ProgressMax = value; NotifyOfPropertyChange(() => ProgressMax); }
        }

        public string ProgressMessage
        {
            get => m_ProgressMessage;
            set { m_ProgressMessage = value; NotifyOfPropertyChange(() => ProgressMessage); }
        }

        public override void OnActivated()
        {
            m_Cancelled = false;
            ProgressValue = 0;
            var source = Path.Combine(m_PackageFolderModel.FolderPath, "ValtaLor");
            var target = Path.Combine(m_BrowseModel.FolderPath, "ValtaLor");
            Threading.Queue(() => Copy(source, target));
        }

        private void Copy(string source, string target)
        {
            try
            {
                var files = Directory.Exists(source) ? Directory.GetFiles(source, "*", SearchOption.AllDirectories) : new string[0];
                Threading.Invoke(() => ProgressMax = Math.Max(1, files.Length));
                var done = 0;
                foreach (var file in files)
                {
                    if (m_Cancelled)
                        return;

                    var destination = Path.Combine(target, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination, true);
                    done++;
                    var name = Path.GetFileName(file);
                    Threading.Invoke(() =>
                    {
                        ProgressValue = done;
                        ProgressMessage = name;
                    });
                }

                Threading.Invoke(() => WizardViewModel?.NextPage(), DispatcherPriority.Input);
            }
            catch (Exception ex)
            {
                Root.Logging?.PublishIgnoredException(ex);
                Threading.Invoke(() =>
                {
                    MessageBoxManager.ShowError(WizardViewModel?.Window, string.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToMoveOrCopyFolder, source, ex.Message));
                    WizardViewModel?.GoToPageType(typeof(ExportToAndroidBrowseWizardPageViewModel));
                }, DispatcherPriority.Input);
            }
        }

        public override bool Validate() => true;

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
            m_Cancelled = true;
        }
    }
}
