/*
 * Builds the MAME metadata and the filtered game list after the user has made their choices.
 * ParseMameSet checks that the emulator executable and four ini files exist, extracts a DataSet
 * from them and saves it as Metadata/Mame.xml. It then refreshes the local database and queries it
 * with the options from the filter and input-filter pages. The result is stored in Results and the
 * wizard moves on; any failure is logged, shown to the user, and sends the wizard back one page.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;

	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Search;
	using Unbroken.ValtaLor.Windows.Data;

	public class MameFullSetWizardParseViewModel : WizardPageViewModelBase
	{
		public String PageContent
		{
			get { return Strings.LabelPleaseWaitWhileParsingMameContent; }
		}

		public IReadOnlyList<MameFileResult> Results
		{
			get { return this.m_Results; }
			private set { this.m_Results = value; }
		}
		private IReadOnlyList<MameFileResult> m_Results;

		public MameFullSetWizardParseViewModel()
		{
			this.Title = Strings.LabelPleaseWaitWhileParsingMame;
			this.ShowBackButton = false;
			this.ShowNextButton = false;
		}
		public override void OnActivated()
		{
			// Cleared so that returning to this page never leaves the previous list in Results
			// while the new parse runs.
			this.Results = null;
			Threading.Queue(this.ParseMameSet);
		}
		public override void OnCancelled()
		{
		}
		public override void OnDeactivated()
		{
		}
		public override Boolean Validate() { return true; }
		private void ParseMameSet()
		{
			try
			{
				String apppath = FileHelper.GetFullPath(this.WizardViewModel.GetPage<MameFullSetWizardEmulatorViewModel>().Emulator.ApplicationPath);

				// The ini files are looked up under ThirdParty/MAME in the root folder. Each
				// missing file throws with its own message, which the catch below shows to the
				// user.
				String catver_ini = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "MAME", "catver.ini");

				String nplayers_ini = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "MAME", "nplayers.ini");
				String languages_ini = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "MAME", "languages.ini");
				String series_ini = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "MAME", "series.ini");


				if (!File.Exists(apppath))
				{
					throw new FileNotFoundException(Strings.ErrorEmulatorPathFileNotFound);
				}
				if (!File.Exists(catver_ini))
				{
					throw new FileNotFoundException(Strings.ErrorCatVerNotFound);
				}
				if (!File.Exists(nplayers_ini))
				{
					throw new FileNotFoundException(Strings.ErrorNPlayersNotFound);
				}
				if (!File.Exists(languages_ini))
				{
					throw new FileNotFoundException(Strings.ErrorLanguagesNotFound);
				}
				if (!File.Exists(series_ini))
				{
					throw new FileNotFoundException(Strings.ErrorSeriesNotFound);
				}

				using (DataSet ds = MameDataExtractor.GetMameDataSet(apppath, catver_ini, nplayers_ini, languages_ini, series_ini))
				{
					// The XML is first written to a temp file and then copied over Mame.xml,
					// creating the Metadata folder if needed.
					String temppath = Paths.GetTempFilePath();
					ds.WriteXml(temppath);
					Directory.CreateDirectory(Path.Combine(NamingHelper.RootFolder, "Metadata"));
					File.Copy(temppath, Path.Combine(NamingHelper.RootFolder, "Metadata", "Mame.xml"), overwrite: true);
				}

				// Kept after the new Mame.xml is in place and before the GetMameFullSet query
				// below.
				LocalDb.ForceMameMetadataRefresh();


				MameFullSetWizardFilterViewModel mame = this.WizardViewModel.GetPage<MameFullSetWizardFilterViewModel>();
				MameFullSetWizardInputFilterViewModel input = this.WizardViewModel.GetPage<MameFullSetWizardInputFilterViewModel>();

				// The variant choice becomes one flag, true only when it equals the two-player
				// label. The button limit is passed only while the buttons filter is on and is
				// null otherwise; a missing input page turns every control filter off.
				this.Results = LocalDb.GetMameFullSet(
					mame.RegionToPrioritize, mame.VariantToPrioritize == Strings.Label2Player, mame.SkipClones, mame.SkipUnplayable, mame.SkipHacks, mame.SkipPrototypes, mame.SkipBootleg, mame.SkipMechanical, mame.SkipMature, mame.SkipQuiz, mame.SkipFruit, mame.SkipCasino, mame.SkipRhythm, mame.SkipTabletop, mame.SkipPlayChoice, mame.SkipMahjong, mame.SkipNonArcade, mame.SkipRequiresChd,
					input?.SkipButtonsGames == true ? input.MaxButtonsValue : default(Int32?), input?.SkipDoubleJoyGames == true, input?.SkipLightGunGames == true, input?.SkipSpinnerGames == true, input?.SkipTrackballGames == true, input?.SkipWheelGames == true, mame.ImportClonesAsApps).ToList();



				this.WizardViewModel.NextPage();

			}
			catch (Exception ex)
			{
				Root.Logging?.PublishError("Caught exception while parsing MAME full set!");
				Root.Logging?.PublishIgnoredException(ex);
				// The error dialog and PreviousPage are dispatched through Threading.Invoke at
				// input priority rather than run inside the queued job.
				Threading.Invoke(
					() =>
					{
						MessageBoxManager.ShowError(WizardViewModel.Window, ex.Message);
						WizardViewModel.PreviousPage();
					},
					System.Windows.Threading.DispatcherPriority.Input);
			}
		}
	}
}
