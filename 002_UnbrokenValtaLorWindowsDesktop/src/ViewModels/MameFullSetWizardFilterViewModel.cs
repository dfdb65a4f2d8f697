namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using Caliburn.Micro;
	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;

	/// <summary>
	/// MAME full set wizard: which sets of the full set are left out of the import (clones, hacks, casino games...),
	/// which region and variant are preferred among a game's versions, and whether clones become additional apps.
	/// </summary>
	public class MameFullSetWizardFilterViewModel : WizardPageViewModelBase
	{
		public MameFullSetWizardFilterViewModel()
		{
			this.Title = Strings.LabelHowWouldYouLikeToFilterGames;
			this.Regions = new BindableCollection<String> { String.Empty };
			this.Regions.AddRange(Data.Regions.GetList());
			this.Variants = new BindableCollection<String> { String.Empty, Strings.Label2Player };
			this.RegionToPrioritize = String.Empty;
			this.VariantToPrioritize = String.Empty;
		}

		public BindableCollection<String> Regions { get; }

		public BindableCollection<String> Variants { get; }

		public String RegionLabel => Strings.LabelPreferredRegionLeaveBlankIfNoPreference;

		public String RegionToPrioritize { get; set; }

		public String VariantToPrioritize { get; set; }

		public Boolean ImportClonesAsApps { get; set; } = true;

		public Boolean SkipClones { get; set; } = true;

		public Boolean SkipUnplayable { get; set; } = true;

		public Boolean SkipHacks { get; set; } = true;

		public Boolean SkipPrototypes { get; set; } = true;

		public Boolean SkipBootleg { get; set; } = true;

		public Boolean SkipMechanical { get; set; } = true;

		public Boolean SkipMature { get; set; }

		public Boolean SkipQuiz { get; set; }

		public Boolean SkipFruit { get; set; } = true;

		public Boolean SkipCasino { get; set; } = true;

		public Boolean SkipRhythm { get; set; }

		public Boolean SkipTabletop { get; set; } = true;

		public Boolean SkipPlayChoice { get; set; } = true;

		public Boolean SkipMahjong { get; set; } = true;

		public Boolean SkipNonArcade { get; set; } = true;

		public Boolean SkipRequiresChd { get; set; }

		public override void OnActivated()
		{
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
