/*
 * Wizard page with one option: whether to search the local games database for metadata. It starts
 * from the saved import default, and the game-select page reads it when building the task and
 * writes it back afterwards.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class UbisoftImportMetadataOptionsViewModel : WizardPageViewModelBase
	{
		/// <summary>
		/// Starts as true, but the constructor replaces it with the saved default.
		/// </summary>
		private bool searchLocalDb = true;

		public bool SearchLocalDb
		{
			get
			{
				return searchLocalDb;
			}
			set
			{
				searchLocalDb = value;
			}
		}

		public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;

		public UbisoftImportMetadataOptionsViewModel()
		{
			Title = Strings.LabelWouldYouLiketoDownloadMetadata;
			SearchLocalDb = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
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

		public override bool Validate()
		{
			return true;
		}
	}
}
