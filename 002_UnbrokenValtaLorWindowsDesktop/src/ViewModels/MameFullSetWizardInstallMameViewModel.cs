/*
 * Runs the MAME install or update chosen on the choose-install page, then moves the wizard
 * forward. Activation queues InstallMame, which skips the install when the requested version
 * matches the last successful run or the version already at the emulator's path. Otherwise it
 * calls the best MAME plugin's InstallEmulator, feeding progress into ProgressValue and
 * ProgressIndeterminate and exposing m_Cancelled through IsCancelled. After an existing emulator
 * is updated it adjusts that emulator's title, command line, script, folder name and executable
 * path.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;

	using Caliburn.Micro;

	using Unbroken.ValtaLor.Plugins;
	using Unbroken.ValtaLor.Plugins.Data;
	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;
	using Unbroken.ValtaLor.Windows.Search;

	public class MameFullSetWizardInstallMameViewModel : WizardPageViewModelBase
	{
		/// <summary>
		/// Set by OnCancelled and OnDeactivated and cleared on each activation. The installer polls
		/// it through IsCancelled, and a success that arrives after it is set is neither recorded
		/// nor followed by a page change.
		/// </summary>
		private Boolean m_Cancelled;
		/// <summary>
		/// Together with LastEmulator, records the last successful install, so reactivating the
		/// page for the same version and emulator goes straight to the next page without installing
		/// again.
		/// </summary>
		private String m_VersionWeTriedToInstall;

		public Emulator LastEmulator
		{
			get { return this.m_LastEmulator; }
			private set
			{
				this.m_LastEmulator = value;
			}
		}
		public Boolean LastEmulatorWasNew
		{
			get { return this.m_LastEmulatorWasNew; }
			private set
			{
				this.m_LastEmulatorWasNew = value;
			}
		}

		private Emulator m_LastEmulator;

		private Boolean m_LastEmulatorWasNew;


		public String PageContent
		{
			get { return Strings.MessageInstallingMame; }
		}

		public Boolean ProgressIndeterminate
		{
			get { return this.m_ProgressIndeterminate; }
			private set { this.m_ProgressIndeterminate = value; }
		}
		private Boolean m_ProgressIndeterminate;
		public Double ProgressValue
		{
			get { return this.m_ProgressValue; }
			private set { this.m_ProgressValue = value; }
		}
		private Double m_ProgressValue;

		public MameFullSetWizardInstallMameViewModel()
		{
			this.Title = Strings.LabelInstallingMameEllipsis;
			this.ShowNextButton = false;
			this.ShowBackButton = false;
		}

		public override void OnActivated()
		{
			this.m_Cancelled = false;
			this.ShowBackButton = false;
			if (this.WizardViewModel?.GetPage<MameFullSetWizardChooseInstallViewModel>()?.UpdateVersion is null)
			{
				this.WizardViewModel?.NextPage();
				return;
			}
			if (this.WizardViewModel?.GetPage<MameFullSetWizardChooseInstallViewModel>() == null)
			{
				this.WizardViewModel?.NextPage();
				return;
			}
			Threading.PriorityQueue(this.InstallMame);
		}
		public override void OnCancelled()
		{
			this.m_Cancelled = true;
		}
		public override void OnDeactivated()
		{
			this.m_Cancelled = true;
		}
		private void UpdateProgress(Double value)
		{
			this.ProgressValue = value;
			// Progress at or above 0.99999 switches the bar to indeterminate, so 1.0 gives true
			// and 0.5 gives false. Both properties are announced by hand because their setters
			// raise nothing.
			this.ProgressIndeterminate = (this.ProgressValue >= 0.99999);
			this.NotifyOfPropertyChange<Double>(() => this.ProgressValue);
			this.NotifyOfPropertyChange<Boolean>(() => this.ProgressIndeterminate);
		}
		public override Boolean Validate() { return true; }
		private void InstallMame()
		{
			MameFullSetWizardChooseInstallViewModel installPage = this.WizardViewModel?.GetPage<MameFullSetWizardChooseInstallViewModel>();
			if (installPage is null)
			{
				if (this.WizardViewModel?.ActivePageViewModel == this)
				{
					this.WizardViewModel?.NextPage();
				}
				return;
			}
			// Reuse applies only when the version matches the last success and the chosen emulator
			// is either unset or has the same Id; the cached emulator is then written back to the
			// choose-install page.
			if (String.Equals(installPage.UpdateVersion, this.m_VersionWeTriedToInstall) && this.LastEmulator != null)
			{
				if (installPage.UpdateEmulator == null || installPage.UpdateEmulator.Id == this.LastEmulator.Id)
				{
					installPage.UpdateEmulator = this.LastEmulator;
					if (this.WizardViewModel?.ActivePageViewModel == this)
					{
						this.WizardViewModel?.NextPage();
					}
					return;
				}
			}
			this.m_VersionWeTriedToInstall = null;
			this.LastEmulator = null;
			this.LastEmulatorWasNew = false;
			String apppath = installPage?.UpdateEmulator?.ApplicationPath;
			String versionToInstall = installPage?.UpdateVersion;
			EmulatorPlugin bestemu = Root.GetBestEmulatorController("MAME", "Arcade");
			// If the existing MAME already reports the requested version, no install runs. Any
			// error while reading that version is swallowed, and the install goes ahead.
			if (!String.IsNullOrWhiteSpace(apppath) && !String.IsNullOrWhiteSpace(versionToInstall))
			{
				try
				{
					if (bestemu.GetCurrentVersion(apppath) == versionToInstall)
					{
						if (this.WizardViewModel?.ActivePageViewModel == this)
						{
							this.WizardViewModel?.NextPage();
						}
						return;
					}
				}
				catch
				{ }
			}
			if (!String.IsNullOrWhiteSpace(apppath))
			{
				Path.GetDirectoryName(apppath);
			}
			this.UpdateProgress(0.0);
			EmulatorInstallResponse response = bestemu.InstallEmulator(new InstallEmulatorArgs(this.WizardViewModel?.GetPage<MameFullSetWizardPlatformSelectViewModel>()?.Platform, this.ReportProgress, this.IsCancelled, installPage.UpdateEmulator, installPage.UpdateVersion, true));
			if (response.WasSuccess)
			{
				if (!this.m_Cancelled)
				{
					// A newly created emulator replaces the page's selection and goes into
					// Root.DataManager.Emulators through TryAdd. Otherwise the existing emulator
					// was updated in place and is adjusted below.
					if (response.InstalledEmulator is Emulator emu)
					{
						installPage.UpdateEmulator = emu;
						this.LastEmulatorWasNew = true;
						Root.DataManager.Emulators.TryAdd(emu.Id, emu);
					}
					else if (installPage?.UpdateEmulator != null)
					{
						// Check for MAME XXX
						String versionName;
						if (installPage.UpdateVersion.StartsWith("mame"))
						{
							// Turns a name such as mame0261 into 0.261: the text after "mame",
							// 0261, parses to 261, and 261 / 1000.0 is formatted with three
							// decimals. Names without the prefix, or with non-numeric text after
							// it, are used unchanged.
							String versionNumber = installPage.UpdateVersion;
							if (Int32.TryParse(versionNumber.Substring(4, versionNumber.Length - 4), out Int32 version))
							{
								versionName = (version / 1000.0).ToString("F3", CultureInfo.InvariantCulture);
							}
							else
							{
								versionName = installPage.UpdateVersion;
							}
						}
						else
						{
							versionName = installPage.UpdateVersion;
						}

						if (Regex.Match(installPage.UpdateEmulator.Title, @"^MAME 0\.\d{3}$").Success)
						{
							installPage.UpdateEmulator.Title = "MAME " + versionName;
						}

						// check for common errors
						if (String.Equals(installPage?.UpdateEmulator?.CommandLine, "-keyboardprovider dinput"))
						{
							installPage.UpdateEmulator.CommandLine = "-artwork_crop -skip_gameinfo -waitvsync -nofilter -keyboardprovider dinput -rompath %romlocation%";
						}

						// Copy AutoHotkey script if missing
						if (String.IsNullOrWhiteSpace(installPage.UpdateEmulator.AutoHotkeyScript))
						{
							installPage.UpdateEmulator.AutoHotkeyScript = LocalDbEmulator.GetAutoHotkeyScript("MAME");
						}

						String apporig = installPage?.UpdateEmulator?.ApplicationPath;
						if (!String.IsNullOrWhiteSpace(apporig))
						{
							String dirbase = Path.GetDirectoryName(apporig);
							// Only a folder named like "MAME 0.250" is renamed, to the sibling
							// "MAME 0.261". If the move fails, the old folder and path are kept.
							if (Regex.Match(Path.GetFileName(dirbase), @"^MAME 0\.\d{3}$").Success)
							{
								// Rename the folder
								String newpath = Path.GetDirectoryName(dirbase);
								newpath = Path.Combine(newpath, "MAME " + versionName);
								try
								{
									Directory.Move(dirbase, newpath);
									dirbase = newpath;
									apporig = Path.Combine(newpath, Path.GetFileName(apporig));
								}
								catch
								{
								}
							}

							// mame64.exe is preferred when it exists in the folder; otherwise
							// mame.exe is used without any existence check.
							String appfull = Path.Combine(dirbase, "mame64.exe");
							if (!File.Exists(appfull))
							{
								appfull = Path.Combine(dirbase, "mame.exe");
							}
							if (installPage.UpdateEmulator.ApplicationPath != appfull)
							{
								installPage.UpdateEmulator.ApplicationPath = appfull;
							}
						}
					}

					this.m_VersionWeTriedToInstall = versionToInstall;
					this.LastEmulator = installPage.UpdateEmulator;
					// The user may have left the page while the install ran, so the wizard only
					// advances if this page is still the active one.
					if (this.WizardViewModel?.ActivePageViewModel == this)
					{
						this.WizardViewModel?.NextPage();
					}
				}
			}
			else
			{
				// On failure the page stays where it is and the Back button becomes the way out.
				this.ShowBackButton = true;
			}
		}
		private void ReportProgress(String status, String details, Double? progress)
		{
			// Status and details are ignored, and a null progress counts as 0.
			this.UpdateProgress(progress.GetValueOrDefault());
		}
		private Boolean IsCancelled()
		{ return this.m_Cancelled; }
	}
}
