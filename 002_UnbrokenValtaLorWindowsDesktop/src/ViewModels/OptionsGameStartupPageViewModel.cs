namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Properties;

/// <summary>What happens when a game starts: the startup screen and its theme, and whether the main window minimizes and comes back afterwards.</summary>
public class OptionsGameStartupPageViewModel : OptionsPageViewModelBase
{
    public OptionsGameStartupPageViewModel()
        : base(Strings.LabelGameStartup)
    {
        var settings = Root.DataManager.Settings;
        UseStartupScreen = settings.UseStartupScreen;
        StartupTheme = settings.StartupTheme;
        MinimizeOnGameLaunch = settings.MinimizeOnGameLaunch;
        RestoreOnGameExit = settings.RestoreOnGameExit;
        StartupThemes = GetThemes("StartupThemes");
    }

    public bool UseStartupScreen { get; set; }

    public string StartupTheme { get; set; }

    public bool MinimizeOnGameLaunch { get; set; }

    public bool RestoreOnGameExit { get; set; }

    public List<string> StartupThemes { get; }

    /// <summary>The theme folders in the program's <paramref name="folderName"/> folder; Default is always offered.</summary>
    internal static List<string> GetThemes(string folderName)
    {
        var folder = Path.Combine(NamingHelper.RootFolder, folderName);
        var themes = Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).ToList() : new List<string>();
        if (!themes.Contains("Default"))
            themes.Insert(0, "Default");
        return themes;
    }

    public override void Save()
    {
        var settings = Root.DataManager.Settings;
        settings.UseStartupScreen = UseStartupScreen;
        settings.StartupTheme = string.IsNullOrWhiteSpace(StartupTheme) ? "Default" : StartupTheme;
        settings.MinimizeOnGameLaunch = MinimizeOnGameLaunch;
        settings.RestoreOnGameExit = RestoreOnGameExit;
    }
}
