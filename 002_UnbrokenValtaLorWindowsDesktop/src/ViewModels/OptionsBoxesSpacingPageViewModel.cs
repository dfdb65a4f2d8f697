namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using Unbroken.ValtaLor.Properties;

/// <summary>The spacing of the game boxes: padding inside a box, space between boxes and around their texts, in pixels.</summary>
public class OptionsBoxesSpacingPageViewModel : OptionsPageViewModelBase
{
    public OptionsBoxesSpacingPageViewModel()
        : base(Strings.LabelSpacing)
    {
        var settings = Root.DataManager.Settings;
        NextBoxPaddingHorizontal = settings.NextBoxPaddingHorizontal;
        NextBoxPaddingVertical = settings.NextBoxPaddingVertical;
        NextBoxSpacingHorizontal = settings.NextBoxSpacingHorizontal;
        NextBoxSpacingVertical = settings.NextBoxSpacingVertical;
        NextBoxTextSpacingVertical = settings.NextBoxTextSpacingVertical;
        GameTextSpacingVertical = settings.GameTextSpacingVertical;
    }

    public int NextBoxPaddingHorizontal { get; set; }

    public int NextBoxPaddingVertical { get; set; }

    public int NextBoxSpacingHorizontal { get; set; }

    public int NextBoxSpacingVertical { get; set; }

    public int NextBoxTextSpacingVertical { get; set; }

    public int GameTextSpacingVertical { get; set; }

    public override void Save()
    {
        var settings = Root.DataManager.Settings;
        settings.NextBoxPaddingHorizontal = Math.Max(0, NextBoxPaddingHorizontal);
        settings.NextBoxPaddingVertical = Math.Max(0, NextBoxPaddingVertical);
        settings.NextBoxSpacingHorizontal = Math.Max(0, NextBoxSpacingHorizontal);
        settings.NextBoxSpacingVertical = Math.Max(0, NextBoxSpacingVertical);
        settings.NextBoxTextSpacingVertical = Math.Max(0, NextBoxTextSpacingVertical);
        settings.GameTextSpacingVertical = Math.Max(0, GameTextSpacingVertical);
    }
}
