namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using Unbroken.ValtaLor.Properties;

/// <summary>The game boxes of the main window: their text, outline, shadows and sizing. Only the default theme draws them this way.</summary>
public class OptionsBoxesPageViewModel : OptionsPageViewModelBase
{
    private bool _isDefaultTheme;

    public OptionsBoxesPageViewModel()
        : base(Strings.LabelBoxes)
    {
        var settings = Root.DataManager.Settings;
        _isDefaultTheme = settings.Theme == "Default";
        BoxAlignText = settings.BoxAlignText;
        BoxBackgroundOpacity = settings.BoxBackgroundOpacity;
        BoxTextOutlineOpacity = settings.BoxTextOutlineOpacity;
        BoxTextOutlineThickness = settings.BoxTextOutlineThickness;
        CenterText = settings.CenterText;
        DynamicBoxSizing = settings.DynamicBoxSizing;
        EnableBoxShadows = settings.EnableBoxShadows;
        NextBoxTextLines = settings.NextBoxTextLines;
        ShowSubline = settings.ShowSubline;
        ShowTextOnAllGames = settings.ShowTextOnAllGames;
    }

    /// <summary>Whether the chosen main window theme is the default one (set by the visuals page when the theme changes).</summary>
    public bool IsDefaultTheme
    {
        get => _isDefaultTheme;
        set
        {
            _isDefaultTheme = value;
            NotifyOfPropertyChange(() => IsDefaultTheme);
        }
    }

    public bool BoxAlignText { get; set; }

    public int BoxBackgroundOpacity { get; set; }

    public int BoxTextOutlineOpacity { get; set; }

    public int BoxTextOutlineThickness { get; set; }

    public bool CenterText { get; set; }

    public bool DynamicBoxSizing { get; set; }

    public bool EnableBoxShadows { get; set; }

    public int NextBoxTextLines { get; set; }

    public bool ShowSubline { get; set; }

    public bool ShowTextOnAllGames { get; set; }

    public override void Save()
    {
        var settings = Root.DataManager.Settings;
        settings.BoxAlignText = BoxAlignText;
        settings.BoxBackgroundOpacity = Math.Max(0, Math.Min(255, BoxBackgroundOpacity));
        settings.BoxTextOutlineOpacity = Math.Max(0, Math.Min(255, BoxTextOutlineOpacity));
        settings.BoxTextOutlineThickness = Math.Max(0, BoxTextOutlineThickness);
        settings.CenterText = CenterText;
        settings.DynamicBoxSizing = DynamicBoxSizing;
        settings.EnableBoxShadows = EnableBoxShadows;
        settings.NextBoxTextLines = Math.Max(0, NextBoxTextLines);
        settings.ShowSubline = ShowSubline;
        settings.ShowTextOnAllGames = ShowTextOnAllGames;
    }
}
