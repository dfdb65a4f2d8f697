namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Unbroken.ValtaLor.Properties;

/// <summary>A named set of the main window's colours, offered on the colours options page.</summary>
public class ColorTheme
{
  public ColorTheme(string name, Color lightBackgroundColor, Color windowBorderColor, Color darkBackgroundColor, Color menuBorderColor, Color highlightedBackgroundColor, Color foregroundColor, Color highlightedBorderColor, Color selectedBackgroundColor)
  {
    this.Name = name;
    this.LightBackgroundColor = lightBackgroundColor;
    this.WindowBorderColor = windowBorderColor;
    this.DarkBackgroundColor = darkBackgroundColor;
    this.MenuBorderColor = menuBorderColor;
    this.HighlightedBackgroundColor = highlightedBackgroundColor;
    this.ForegroundColor = foregroundColor;
    this.HighlightedBorderColor = highlightedBorderColor;
    this.SelectedBackgroundColor = selectedBackgroundColor;
  }

  public string Name { get; }

  public Color LightBackgroundColor { get; }

  public Color WindowBorderColor { get; }

  public Color DarkBackgroundColor { get; }

  public Color MenuBorderColor { get; }

  public Color HighlightedBackgroundColor { get; }

  public Color ForegroundColor { get; }

  public Color HighlightedBorderColor { get; }

  public Color SelectedBackgroundColor { get; }

  /// <summary>
  /// The themes offered: first a place for the user's own colours (it matches no saved colours, and the page puts the
  /// saved ones there when no theme matches), then the default colours of a new settings file.
  /// </summary>
  public static List<ColorTheme> Themes => new List<ColorTheme>
  {
    new ColorTheme(Strings.LabelCustom, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty),
    new ColorTheme(Strings.ValueDefault, Color.FromArgb(255, 64, 64, 64), Color.FromArgb(255, 80, 80, 80), Color.FromArgb(255, 24, 24, 24), Color.FromArgb(255, 80, 80, 80), Color.FromArgb(255, 0, 120, 215), Color.White, Color.FromArgb(255, 0, 120, 215), Color.FromArgb(255, 0, 90, 160)),
  };

  /// <summary>Options' UseRandomColorThemeOnStartup: the settings take the colours of one of the themes (not Custom), picked at random.</summary>
  public static void ApplyRandomTheme(Unbroken.ValtaLor.Windows.Data.Settings settings)
  {
    var themes = Themes.Skip(1).ToList();
    var theme = themes[Root.Random.Next(themes.Count)];
    settings.LightBackgroundColor = theme.LightBackgroundColor;
    settings.WindowBorderColor = theme.WindowBorderColor;
    settings.DarkBackgroundColor = theme.DarkBackgroundColor;
    settings.MenuBorderColor = theme.MenuBorderColor;
    settings.HighlightedBackgroundColor = theme.HighlightedBackgroundColor;
    settings.ForegroundColor = theme.ForegroundColor;
    settings.HighlightedBorderColor = theme.HighlightedBorderColor;
    settings.SelectedBackgroundColor = theme.SelectedBackgroundColor;
  }

  public override string ToString() => this.Name;
}
