/*
 * Holds the Steam import metadata choices: forcing duplicate imports, searching the local games
 * database and preferring Steam metadata. The game select page reads them when it builds its task.
 * This page has no activation logic and always validates.
 */
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class SteamImportMetadataOptionsViewModel : WizardPageViewModelBase
{
    public bool ImportDuplicates { get; set; }
    public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;
    /// <summary>
    /// The true initializer is replaced in the constructor by the saved default, which the game
    /// select page updates after each import.
    /// </summary>
    public bool SearchLocalDb { get; set; } = true;
    public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;
    public bool PrioritizeSteam { get; set; }
    public string PrioritizeSteamLabel => Strings.LabelPrioritizeSteamMetadata;

    public SteamImportMetadataOptionsViewModel() : base()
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

    public override bool Validate() => true;
}
