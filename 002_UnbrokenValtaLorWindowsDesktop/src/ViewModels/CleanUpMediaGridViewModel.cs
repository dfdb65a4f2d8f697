namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>
/// Clean Up Media, second step: the media files of the platform (all platforms when none) that belong to no game,
/// all ticked; Delete removes the ticked files.
/// </summary>
public class CleanUpMediaGridViewModel : ViewModelBase
{
    private readonly Platform m_Platform;

    public CleanUpMediaGridViewModel(bool images, bool videos, bool manuals, bool music, bool scanRough, Platform platform)
    {
        m_Platform = platform;
        var platforms = platform != null ? new[] { platform.Name } : Root.DataManager.Platforms.Values.Select(p => p.Name).ToArray();
        Files = new BindableCollection<UnusedFile>(
            MediaCleanUp.FindUnusedFiles(platforms, images, videos, manuals, music, scanRough).Select(f => new UnusedFile(f)));
    }

    public BindableCollection<UnusedFile> Files { get; }

    public string Title => m_Platform == null ? Strings.LabelCleanUpMedia : string.Format(Strings.LabelCleanUpMediaHyphenPlatform, m_Platform.Name);

    public string DeleteLabel => Strings.LabelDelete;

    public string CancelLabel => Strings.LabelCancel;

    public void Delete()
    {
        var selected = Files.Where(f => f.IsSelected).ToList();
        if (selected.Count == 0 || MessageBoxManager.PromptYesNo(string.Format(Strings.MessageDeleteAreYouSure, selected.Count + " " + Strings.LabelUnused)) != DialogTheming.Controls.MessageBoxResult.Yes)
        {
            return;
        }

        foreach (var file in selected)
        {
            try
            {
                File.Delete(file.Path);
                Files.Remove(file);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Root.Logging?.PublishIgnoredException(ex);
            }
        }

        (View as System.Windows.Window)?.Close();
    }

    public void Cancel()
    {
        (View as System.Windows.Window)?.Close();
    }

    /// <summary>A file no game uses.</summary>
    public class UnusedFile : PropertyChangedBase
    {
        private bool m_IsSelected = true;

        public UnusedFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool IsSelected
        {
            get => m_IsSelected;
            set
            {
                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
    }
}
