/*
 * Offers to look up game information in the local games database, defaulting to yes, and chooses
 * the Back target according to whether a MAME version was picked for install.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;

	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;

	public class MameFullSetWizardMetadataOptionsViewModel : WizardPageViewModelBase
	{
		private Boolean m_SearchLocalDb;
		public Boolean SearchLocalDb
		{
			get { return this.m_SearchLocalDb; }
			set { this.m_SearchLocalDb = value; }
		}
		public String SearchLocalDbLabel
		{
			get { return Strings.LabelSearchForGameInfoInGamesDB; }
		}

		public MameFullSetWizardMetadataOptionsViewModel()
		{
			this.Title = Strings.LabelWouldYouLiketoDownloadMetadata;
			this.SearchLocalDb = true;
		}
		public override void OnActivated()
		{
			// With a version to install, Back returns to the choose-install page; otherwise it
			// returns to the emulator page.
			this.BackType = (!String.IsNullOrWhiteSpace(this.WizardViewModel?.GetPage<MameFullSetWizardChooseInstallViewModel>()?.UpdateVersion)) ? typeof(MameFullSetWizardChooseInstallViewModel) : typeof(MameFullSetWizardEmulatorViewModel);
		}
		public override void OnCancelled()
		{
		}
		public override void OnDeactivated()
		{
		}
		public override Boolean Validate() { return true; }
	}
}
