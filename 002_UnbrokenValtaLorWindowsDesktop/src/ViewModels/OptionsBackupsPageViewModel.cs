namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Properties;

/// <summary>The backups of the data and settings: the backup files kept in the Backups folder, newest first.</summary>
public class OptionsBackupsPageViewModel : OptionsPageViewModelBase
{
    public OptionsBackupsPageViewModel()
        : base(Strings.LabelBackups)
    {
    }

    public static string BackupsFolder => Path.Combine(NamingHelper.RootFolder, "Backups");

    public List<string> BackupFiles =>
        Directory.Exists(BackupsFolder)
            ? new DirectoryInfo(BackupsFolder).GetFiles("*.7z").OrderByDescending(f => f.LastWriteTime).Select(f => f.Name).ToList()
            : new List<string>();

    public override void OnPageEnter()
    {
        NotifyOfPropertyChange(() => BackupFiles);
    }

    public override void Save()
    {
        // Nothing here is a setting: backups are made and restored from the data menu.
    }
}
