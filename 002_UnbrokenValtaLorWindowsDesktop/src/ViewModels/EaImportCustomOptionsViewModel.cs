using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class EaImportCustomOptionsViewModel : WizardPageViewModelBase
	{
		bool _ImportDuplicates;
		bool _LookForManuals;

		/// <summary>
		/// Read by the account parse page. When false, games whose AppId the data manager already
		/// holds are left out.
		/// </summary>
		public bool ImportDuplicates
		{
			get => _ImportDuplicates;
			set => _ImportDuplicates = value;
		}

		public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;

		public bool LookForManuals
		{
			get => _LookForManuals;
			set => _LookForManuals = value;
		}

		public string LookForManualsLabel => Strings.LabelLookForPdfManuals;

		public EaImportCustomOptionsViewModel()
		{
			Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
			// Only this option takes a stored default; ImportDuplicates starts false.
			LookForManuals = Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
		}

		public override void OnActivated() { }

		public override void OnCancelled() { }

		public override void OnDeactivated() { }

		public override bool Validate() => true;
	}
}
