using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The first page of an import of dropped files: what the files are (ROM files, MS-DOS games, or ROM files to set an emulator up for).</summary>
    public class DragDropImportModeSelectViewModel : WizardPageViewModelBase
    {
        public enum ImportMode
        {
            /// <summary>ROM files of a platform whose emulator is set up already.</summary>
            RomFiles,
            /// <summary>ROM files with the choice of an emulator for their platform.</summary>
            RomFilesWithEmulator,
            /// <summary>Folders of MS-DOS games.</summary>
            DosFiles
        }

        private ImportMode _mode = ImportMode.RomFilesWithEmulator;

        public ImportMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                NotifyOfPropertyChange(() => Mode);
                NotifyOfPropertyChange(() => IsRomFiles);
                NotifyOfPropertyChange(() => IsRomFilesWithEmulator);
                NotifyOfPropertyChange(() => IsDosFiles);
            }
        }

        public bool IsRomFiles { get => Mode == ImportMode.RomFiles; set { if (value) Mode = ImportMode.RomFiles; } }
        public bool IsRomFilesWithEmulator { get => Mode == ImportMode.RomFilesWithEmulator; set { if (value) Mode = ImportMode.RomFilesWithEmulator; } }
        public bool IsDosFiles { get => Mode == ImportMode.DosFiles; set { if (value) Mode = ImportMode.DosFiles; } }

        public string RomFilesLabel => Strings.LabelImportRomFiles;
        public string RomFilesWithEmulatorLabel => Strings.LabelWhatEmulatorWouldYouLikeToUse;
        public string DosFilesLabel => Strings.LabelInstallMsDosGames;

        public DragDropImportModeSelectViewModel()
        {
            Title = Strings.LabelWhatKindOfFilesAreYouImporting;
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

        public override bool Validate() => true;
    }
}
