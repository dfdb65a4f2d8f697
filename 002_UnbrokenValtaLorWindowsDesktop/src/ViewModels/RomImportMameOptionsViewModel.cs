using System;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Whether a ROM import names its games from the MAME records of the files (for arcade platforms and the MAME emulator);
    /// the page moves on by itself when its skip test says the import is not an arcade one.
    /// </summary>
    public class RomImportMameOptionsViewModel : WizardPageViewModelBase
    {
        private readonly Func<bool> _canSkip;

        public bool UseMameData { get; set; } = true;
        public string UseMameDataLabel => Strings.LabelUseMameMetadata;

        /// <summary>True when the page was skipped (the import is not an arcade one): its option then does not apply.</summary>
        public bool Skipped => _canSkip?.Invoke() == true;

        public RomImportMameOptionsViewModel(Func<bool> canSkip)
        {
            _canSkip = canSkip;
            Title = Strings.LabelUseMameMetadata;
        }

        public override void OnActivated()
        {
            if (Skipped)
                WizardViewModel?.NextPage();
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
