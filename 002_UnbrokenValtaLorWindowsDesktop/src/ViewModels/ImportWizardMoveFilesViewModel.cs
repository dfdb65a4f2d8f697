/*
 * Shows a wizard page where the user chooses to copy, move or leave the imported files, storing
 * the choice as ImportCopyMode. Each choice goes through the private setter, which advances the
 * wizard, because no Next button is shown. The descriptions name the target games folder. That
 * folder comes from the optional platform delegate, or else from the platform captured from the
 * platform-select page on activation. It is the platform's configured folder or a Games subfolder
 * of the root folder, and the descriptions are empty when no platform is known.
 */
using System;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class ImportWizardMoveFilesViewModel : WizardPageViewModelBase
{
    /// <summary>
    /// Optional; when given, its result overrides the platform read from the platform-select page.
    /// </summary>
    private readonly Func<string> _platformFetch;
    /// <summary>
    /// Optional; supplies BackType on activation and yields null when absent.
    /// </summary>
    private readonly Func<Type> _backTypeFetch;

    private string _platform;
    private ImportCopyMode _importCopyMode;
    public string CopyFilesLabel => Strings.LabelCopyFilesToValtaLorGamesFolder;

    /// <summary>
    /// Empty when no platform is known, so no folder is promised.
    /// </summary>
    public string CopyFilesDescLabel => GetGamesFolder() != null ? string.Format(Strings.LabelValtaLorWillCopyFilesToFolder, GetGamesFolder()) : string.Empty;

    public ImportCopyMode ImportCopyMode
    {
        get => _importCopyMode;
        private set
        {
            _importCopyMode = value;
            // Setting any mode, including None, advances the wizard.
            Threading.Invoke(GoToNextPage, DispatcherPriority.Input);
        }
    }

    public string LeaveFilesLabel => Strings.LabelUseFilesInCurrentLocation;
    public string LeaveFilesDescLabel => Strings.LabelValtalorWillNotOrganizeFiles;

    public string MoveFilesLabel => Strings.LabelMoveFilesToValtaLorGamesFolder;
    public string MoveFilesDescLabel => GetGamesFolder() != null ? string.Format(Strings.LabelValtaLorWillMoveFilesToFolder, GetGamesFolder()) : string.Empty;
    public ImportWizardMoveFilesViewModel(Func<string> platformFetch = null, Func<Type> backTypeFetch = null)
    {
        _platformFetch = platformFetch;
        Title = Strings.LabelWouldYouLikeToMoveOrCopyFiles;
        ShowNextButton = false;
        // None is also what SelectLeaveFiles sets, so the default matches leaving files in place.
        _importCopyMode = ImportCopyMode.None;
        _backTypeFetch = backTypeFetch;
    }

    public override void OnActivated()
    {
        var backTypeFetch = _backTypeFetch;
        BackType = backTypeFetch?.Invoke();
        var platform = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>()?.Platform;
        // Whitespace-only names become null so GetGamesFolder treats them as no platform.
        _platform = !string.IsNullOrWhiteSpace(platform) ? platform : null;
        // Both labels are computed from the platform, so the view is told to re-read them after it
        // changes.
        NotifyOfPropertyChange(() => CopyFilesDescLabel);
        NotifyOfPropertyChange(() => MoveFilesDescLabel);
    }

    public override void OnCancelled() { }

    public override void OnDeactivated() { }

    public void SelectCopyFiles() => ImportCopyMode = ImportCopyMode.CopyAll;

    public void SelectMoveFiles() => ImportCopyMode = ImportCopyMode.MoveAll;

    public void SelectLeaveFiles() => ImportCopyMode = ImportCopyMode.None;

    public override bool Validate() => true;

    private string GetGamesFolder()
    {
        // A null delegate result falls back to the captured platform.
        var platform = _platformFetch?.Invoke() ?? _platform;
        if (!string.IsNullOrWhiteSpace(platform))
        {
            var dbPlatform = Root.DataManager.GetPlatformByName(platform);
            if (!string.IsNullOrWhiteSpace(dbPlatform?.Folder))
            {
                return FileHelper.GetFullPath(dbPlatform.Folder);
            }
            // Without a configured folder, platform "Sega Genesis" maps to RootFolder\Games\Sega
            // Genesis, with the name first coerced into a valid file name.
            return FileHelper.GetFullPath(Path.Combine(NamingHelper.RootFolder, "Games", NamingHelper.CoerceValidFileName(platform)));
        }

        return null;
    }

    private void GoToNextPage() => WizardViewModel?.NextPage();
}
