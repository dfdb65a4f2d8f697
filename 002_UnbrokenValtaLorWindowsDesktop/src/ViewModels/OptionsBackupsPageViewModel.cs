namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Properties;

/// <summary>The backups of the data and settings: the backup files kept in the Backups folder, newest first; one can be restored.</summary>
public class OptionsBackupsPageViewModel : OptionsPageViewModelBase
{
    public OptionsBackupsPageViewModel()
        : base(Strings.LabelBackups)
    {
    }

    public static string BackupsFolder => Path.Combine(NamingHelper.RootFolder, "Backups");

    public List<string> BackupFiles =>
        Directory.Exists(BackupsFolder)
            ? new DirectoryInfo(BackupsFolder).GetFiles("*" + DataBackup.Extension).OrderByDescending(f => f.LastWriteTime).Select(f => f.Name).ToList()
            : new List<string>();

    public string SelectedBackupFile { get; set; }

    public string RestoreLabel => Strings.LabelRestoreSelectedBackup;

    /// <summary>Restores the backup selected in the list (the program then starts again with it).</summary>
    public void RestoreBackup()
    {
        if (string.IsNullOrEmpty(SelectedBackupFile))
            return;
        if (App.MainViewModel.WorkingVisible)
        {
            MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
            return;
        }

        MenuActions.RestoreDataAndSettingsMenuAction.Restore(Path.Combine(BackupsFolder, SelectedBackupFile));
    }

    public override void OnPageEnter()
    {
        NotifyOfPropertyChange(() => BackupFiles);
    }

    public override void Save()
    {
        // Nothing here is a setting: backups are made and restored from the data menu.
    }
}
