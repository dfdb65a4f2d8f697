/*
 * Wizard page holding one option: whether to search the local games database for game info. It
 * starts from the saved import default, does nothing on activation, deactivation or cancel, and
 * always validates.
 */
using Microsoft.Win32;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class XboxImportWizardMetadataOptionsViewModel : WizardPageViewModelBase
{
    private bool m_SearchLocalDb;

    public bool SearchLocalDb
    {
        get { return m_SearchLocalDb; }
        set { m_SearchLocalDb = value; }
    }

    public string SearchLocalDbLabel
    {
        get { return Strings.LabelSearchForGameInfoInGamesDB; }
    }

    public XboxImportWizardMetadataOptionsViewModel()
    {
        Title = Strings.LabelWouldYouLiketoDownloadMetadata;

        // Read once at construction, and the setter only updates the field, so a change here isn't
        // saved back to Settings.
        SearchLocalDb = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
    }

    public override void OnActivated()
    { }

    public override void OnCancelled()
    { }

    public override void OnDeactivated()
    { }

    public override bool Validate()
    {
        return true;
    }
}
