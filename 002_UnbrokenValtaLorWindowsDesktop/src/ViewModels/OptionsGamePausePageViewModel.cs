namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.Windows.Input;
using Unbroken.ValtaLor.Properties;

/// <summary>The pause screen shown over a running game: its theme, its hotkey and whether the game's sound is muted meanwhile.</summary>
public class OptionsGamePausePageViewModel : OptionsPageViewModelBase
{
    public OptionsGamePausePageViewModel()
        : base(Strings.LabelGamePause)
    {
        var settings = Root.DataManager.Settings;
        PauseTheme = settings.PauseTheme;
        PauseScreenMuting = settings.PauseScreenMuting;
        KeyboardGamePause = settings.KeyboardGamePause;
        PauseThemes = OptionsGameStartupPageViewModel.GetThemes("PauseThemes");
    }

    public string PauseTheme { get; set; }

    public bool PauseScreenMuting { get; set; }

    /// <summary>The pause hotkey as a WPF Key, as the screen capture page keeps its key; 0 for none.</summary>
    public int KeyboardGamePause { get; set; }

    public string KeyboardGamePauseText => KeyboardGamePause == 0 ? string.Empty : ((Key)KeyboardGamePause).ToString();

    public List<string> PauseThemes { get; }

    /// <summary>Takes the pressed key as the pause hotkey; Delete or Back clears it.</summary>
    public void SetPauseKey(Key key)
    {
        KeyboardGamePause = key == Key.Delete || key == Key.Back ? 0 : (int)key;
        NotifyOfPropertyChange(() => KeyboardGamePauseText);
    }

    public override void Save()
    {
        var settings = Root.DataManager.Settings;
        settings.PauseTheme = string.IsNullOrWhiteSpace(PauseTheme) ? "Default" : PauseTheme;
        settings.PauseScreenMuting = PauseScreenMuting;
        settings.KeyboardGamePause = KeyboardGamePause;
    }
}
