namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Linq;
	using Caliburn.Micro;
	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;

	/// <summary>
	/// MAME full set wizard: install the MAME version that matches the rom set (as a new emulator or over an existing
	/// MAME emulator) or use an emulator that is already set up. UpdateVersion is null when nothing is installed.
	/// </summary>
	public class MameFullSetWizardChooseInstallViewModel : WizardPageViewModelBase
	{
		private Boolean m_Install = true;
		private Emulator m_SelectedEmulator;

		public MameFullSetWizardChooseInstallViewModel()
		{
			this.Title = Strings.LabelMame;
			this.Emulators = new BindableCollection<Emulator>();
		}

		/// <summary>The MAME version (installable identifier) to install, or null to use an existing emulator.</summary>
		public String UpdateVersion { get; set; }

		/// <summary>The MAME emulator the install goes into (updated); null for a new emulator.</summary>
		public Emulator UpdateEmulator { get; set; }

		/// <summary>The version of the rom set, chosen on the rom location page.</summary>
		public String RomSetVersion => this.WizardViewModel?.GetPage<MameFullSetWizardRomLocationViewModel>()?.MameVersion;

		public Boolean Install
		{
			get { return this.m_Install; }
			set
			{
				this.m_Install = value;
				this.NotifyOfPropertyChange(() => this.Install);
				this.NotifyOfPropertyChange(() => this.UseExisting);
			}
		}

		public Boolean UseExisting
		{
			get { return !this.m_Install; }
			set { this.Install = !value; }
		}

		/// <summary>The MAME emulators already set up (the install can update one of them).</summary>
		public BindableCollection<Emulator> Emulators { get; }

		/// <summary>The existing emulator the install updates; null installs a new emulator.</summary>
		public Emulator SelectedEmulator
		{
			get { return this.m_SelectedEmulator; }
			set
			{
				this.m_SelectedEmulator = value;
				this.NotifyOfPropertyChange(() => this.SelectedEmulator);
			}
		}

		public override void OnActivated()
		{
			this.Emulators.Clear();
			this.Emulators.AddRange(Root.DataManager.Emulators.Values
				.Where(e => (e.Title ?? String.Empty).IndexOf("MAME", StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(e => e.Title, StringComparer.OrdinalIgnoreCase));
			if (this.SelectedEmulator == null || !this.Emulators.Contains(this.SelectedEmulator))
			{
				this.SelectedEmulator = this.UpdateEmulator ?? this.Emulators.FirstOrDefault();
			}

			// nothing to install without a known rom set version
			if (String.IsNullOrWhiteSpace(this.RomSetVersion))
			{
				this.Install = false;
			}

			this.NotifyOfPropertyChange(() => this.RomSetVersion);
		}

		public override Boolean Validate()
		{
			if (this.Install && !String.IsNullOrWhiteSpace(this.RomSetVersion))
			{
				this.UpdateVersion = this.RomSetVersion;
				this.UpdateEmulator = this.SelectedEmulator;
			}
			else
			{
				this.UpdateVersion = null;
				this.UpdateEmulator = null;
			}

			return true;
		}
	}
}
