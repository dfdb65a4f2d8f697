namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
    using Unbroken.ValtaLor.Windows.Integrations;
    using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

    public class ImportWizardRetroArchBiosViewModel : WizardPageViewModelBase
    {
        private string _biosRequiredLabel;
        private string _biosFilePath;

        private readonly Func<Type> _backTypeFunc;
        private TextBox _biosFilePathTextBox;
        private string _biosFileName;

        public ImportWizardRetroArchBiosViewModel(Func<Type> backTypeFunc)
        {
            this._backTypeFunc = backTypeFunc;
        }

        public string BiosRequiredLabel
        {
            get => this._biosRequiredLabel;
            set
            {
                if (this._biosRequiredLabel != value)
                {
                    this._biosRequiredLabel = value;
                    this.NotifyOfPropertyChange(() => this.BiosRequiredLabel);
                }
            }
        }

        public string BrowseLabel => Strings.LabelBrowseEllipsis;

        public string BiosFilePath
        {
            get => this._biosFilePath;
            set
            {
                if (this._biosFilePath == value)
                {
                    return;
                }

                this._biosFilePath = value;
                this.NotifyOfPropertyChange(() => this.BiosFilePath);
            }
        }

        public override void OnActivated()
        {
            this.BackType = this._backTypeFunc?.Invoke();
            this._biosFileName = GetBiosFileName(this.WizardViewModel.GetPage<ImportWizardInstallRetroArchViewModel>(), this.WizardViewModel.GetPage<ImportWizardEmulatorViewModel>(), this.WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>());
            // not asked when the dependency page before listed the emulator's files
            var biosPage = this.WizardViewModel.GetPage<ImportWizardEmulatorBiosViewModel>();
            if (!string.IsNullOrWhiteSpace(this._biosFileName) && (biosPage?.GroupedDependencies?.Count ?? 0) + (biosPage?.IndividualDependencies?.Count ?? 0) == 0)
            {
                var platformPage = this.WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                this.BiosRequiredLabel = string.Format(CultureInfo.CurrentCulture, Strings.LabelBiosRequired, platformPage.Platform, this._biosFileName);
                this.Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelWhereIsBiosFile, this._biosFileName);
                Threading.Queue(this.DefineFocus);
            }
            else
            {
                this.WizardViewModel.NextPage();
            }
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            string biosFileName = GetBiosFileName(this.WizardViewModel.GetPage<ImportWizardInstallRetroArchViewModel>(), this.WizardViewModel.GetPage<ImportWizardEmulatorViewModel>(), this.WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>());
            if (string.IsNullOrWhiteSpace(biosFileName))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(this.BiosFilePath) && this.BiosFilePath.EndsWith(this._biosFileName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (MessageBoxManager.PromptYesNo(Strings.ErrorSelectCorrectBiosFile, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return false;
            }

            return true;
        }

        public void Browse()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = this._biosFileName + '|' + this._biosFileName,
                DereferenceLinks = true
            };

            var result = dialog.ShowDialog();
            if (result == true)
            {
                this.BiosFilePath = dialog.FileName;
            }
        }

        public static string GetBiosFileName(ImportWizardInstallRetroArchViewModel installRetroArchPage, ImportWizardEmulatorViewModel emulatorPage, ImportWizardPlatformSelectViewModel platformPage)
        {
            if (installRetroArchPage?.InstallRetroArch != true)
            {
                if (emulatorPage?.Emulator == null)
                {
                    return null;
                }

                if (!emulatorPage.Emulator.Title.Contains("RetroArch", StringComparison.OrdinalIgnoreCase)
                    && !emulatorPage.Emulator.ApplicationPath.EndsWith("retroarch.exe", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            var platform = platformPage.Platform;
            string biosFileName = RetroArch.GetRequiredBiosFileNameForPlatform(!string.IsNullOrWhiteSpace(platformPage.ScrapeAs) ? platformPage.ScrapeAs : platform);
            if (!string.IsNullOrWhiteSpace(biosFileName) && !string.IsNullOrWhiteSpace(emulatorPage?.Emulator?.ApplicationPath))
            {
                var retroArchPath = Path.GetDirectoryName(emulatorPage.Emulator.ApplicationPath);
                if (!string.IsNullOrWhiteSpace(retroArchPath))
                {
                    if (!File.Exists(Path.Combine(retroArchPath, "system", biosFileName)))
                    {
                        return biosFileName;
                    }

                    return null;
                }

                return biosFileName;
            }

            return biosFileName;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is DependencyObject dependencyObject)
            {
                if (LogicalTreeHelper.FindLogicalNode(dependencyObject, "BiosFilePathTextBox") is TextBox textBox)
                {
                    this._biosFilePathTextBox = textBox;
                    Threading.Queue(this.CollectFocus);
                }
            }
        }

        private void DefineFocus()
        {
            Thread.Sleep(100);
            Threading.Invoke(this.StartFocus, DispatcherPriority.Input);
        }

        private void StartFocus()
        {
            this._biosFilePathTextBox?.Focus();
        }

        private void CollectFocus()
        {
            Thread.Sleep(100);
            Threading.Invoke(this.SetFocus, DispatcherPriority.Input);
        }

        private void SetFocus()
        {
            this._biosFilePathTextBox?.Focus();
        }
    }
}
