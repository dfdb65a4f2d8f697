namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using Unbroken.ValtaLor.Properties;

/// <summary>The backgrounds behind the games: how strongly they are faded (0 none, 255 full).</summary>
public class OptionsBackgroundsPageViewModel : OptionsPageViewModelBase
{
    public OptionsBackgroundsPageViewModel()
        : base(Strings.LabelBackgrounds)
    {
        BackgroundFade = Root.DataManager.Settings.BackgroundFade;
    }

    public int BackgroundFade { get; set; }

    public override void Save()
    {
        Root.DataManager.Settings.BackgroundFade = System.Math.Max(0, System.Math.Min(255, BackgroundFade));
    }
}
