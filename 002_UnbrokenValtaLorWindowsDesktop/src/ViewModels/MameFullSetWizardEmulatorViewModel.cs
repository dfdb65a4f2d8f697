namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Linq;
	using Caliburn.Micro;
	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;

	/// <summary>
	/// MAME full set wizard: the emulator the imported games use. When MAME was just installed by the wizard, that
	/// emulator is taken and the page is passed over.
	/// </summary>
	public class MameFullSetWizardEmulatorViewModel : WizardPageViewModelBase
	{
		private Emulator m_Emulator;

		public MameFullSetWizardEmulatorViewModel()
		{
			this.Title = Strings.LabelWhatEmulatorWouldYouLikeToUse;
			this.Emulators = new BindableCollection<Emulator>();
		}

		public String ChooseEmulatorLabel => Strings.LabelChooseAnEmulator;

		public BindableCollection<Emulator> Emulators { get; }

		public Emulator Emulator
		{
			get { return this.m_Emulator; }
			set
			{
				this.m_Emulator = value;
				this.NotifyOfPropertyChange(() => this.Emulator);
			}
		}

		public override void OnActivated()
		{
			this.Emulators.Clear();
			this.Emulators.AddRange(Root.DataManager.Emulators.Values.OrderBy(e => e.Title, StringComparer.OrdinalIgnoreCase));

			var installPage = this.WizardViewModel?.GetPage<MameFullSetWizardChooseInstallViewModel>();
			if (!String.IsNullOrWhiteSpace(installPage?.UpdateVersion) && installPage.UpdateEmulator != null)
			{
				// MAME was installed by the wizard: use it
				this.Emulator = installPage.UpdateEmulator;
				this.WizardViewModel?.NextPage();
				return;
			}

			if (this.Emulator == null || !this.Emulators.Contains(this.Emulator))
			{
				this.Emulator = this.Emulators.FirstOrDefault(e => (e.Title ?? String.Empty).IndexOf("MAME", StringComparison.OrdinalIgnoreCase) >= 0)
								?? this.Emulators.FirstOrDefault();
			}
		}

		public override Boolean Validate()
		{
			if (this.Emulator == null)
			{
				MessageBoxManager.ShowError(this.WizardViewModel?.Window, Strings.LabelChooseAnEmulator);
				return false;
			}

			return true;
		}
	}
}
