using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The first page of an import of dropped files: what the files are (ROM files, whose platform and emulator are asked next, or MS-DOS games).</summary>
    public class DragDropImportModeSelectViewModel : WizardPageViewModelBase
    {
        public enum ImportMode
        {
            /// <summary>ROM files of an emulated platform: their platform and emulator are chosen.</summary>
            RomFiles,
            /// <summary>Folders of MS-DOS games.</summary>
            DosFiles
        }

        private ImportMode _mode = ImportMode.RomFiles;

        public ImportMode Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                NotifyOfPropertyChange(() => Mode);
                NotifyOfPropertyChange(() => IsRomFiles);
                NotifyOfPropertyChange(() => IsDosFiles);
            }
        }

        public bool IsRomFiles { get => Mode == ImportMode.RomFiles; set { if (value) Mode = ImportMode.RomFiles; } }
        public bool IsDosFiles { get => Mode == ImportMode.DosFiles; set { if (value) Mode = ImportMode.DosFiles; } }

        public string RomFilesLabel => Strings.MessageImportRomFiles;
        public string DosFilesLabel => Strings.MessageImportMsDosGames;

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

        /// <summary>MS-DOS games need no platform, emulator or BIOS pages: Next goes on to what is done with the files (whose Back comes here).</summary>
        public override bool Validate()
        {
            if (Mode != ImportMode.DosFiles)
                return true;

            WizardViewModel?.GoToPageType(typeof(ImportWizardMoveFilesViewModel));
            return false;
        }
    }
}
