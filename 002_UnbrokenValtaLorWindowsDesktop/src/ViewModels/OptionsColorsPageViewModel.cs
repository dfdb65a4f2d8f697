/*
 * Backs the colour options page: it copies the preset themes into a bindable list, finds which
 * preset matches the eight colours stored in settings, and exposes one SolidColorBrush per colour
 * for the view. Choosing a theme through SelectedIndex rebuilds all eight brushes from that theme.
 * Clicking a named label opens a Windows Forms colour dialog for one brush and moves the selection
 * to index 0. Save converts the brushes back to System.Drawing colours and writes them to
 * settings, and two static helpers convert between the two colour types.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using WinForms = System.Windows.Forms;

public class OptionsColorsPageViewModel : OptionsPageViewModelBase
{
  /// <summary>
  /// Set on the first AttachView, so that attaching the view again does not subscribe the label
  /// click handlers a second time.
  /// </summary>
  private bool viewAttached;

  private SolidColorBrush darkBackgroundBrush;

  private SolidColorBrush foregroundTextBrush;

  private SolidColorBrush highlightedItemBackgroundBrush;

  private SolidColorBrush highlightedItemBorderBrush;

  private SolidColorBrush lightBackgroundBrush;

  private SolidColorBrush menuBorderBrush;

  private SolidColorBrush selectedItemBackgroundBrush;

  private SolidColorBrush windowBorderBrush;

  private int selectedIndex;

  /// <summary>
  /// Working list of themes. The constructor overwrites element 0 with a custom theme when the
  /// stored colours match no preset, and PickColor moves the selection to index 0 after any
  /// hand-picked colour.
  /// </summary>
  private readonly BindableCollection<ColorTheme> colorThemes;

  public string ColorThemeLabel => Strings.LabelColorThemeColon;

  public BindableCollection<ColorTheme> ColorThemes => this.colorThemes;

  /// <summary>
  /// Each brush property below replaces the whole brush and raises a change notice, so the view
  /// always receives a new SolidColorBrush instead of a changed colour on the old one.
  /// </summary>
  public SolidColorBrush DarkBackgroundBrush
  {
    get => this.darkBackgroundBrush;
    set
    {
      this.darkBackgroundBrush = value;
      this.NotifyOfPropertyChange((() => this.DarkBackgroundBrush));
    }
  }

  public string DarkBackgroundLabel => Strings.LabelDarkBackgroundColon;

  public SolidColorBrush ForegroundTextBrush
  {
    get => this.foregroundTextBrush;
    set
    {
      this.foregroundTextBrush = value;
      this.NotifyOfPropertyChange((() => this.ForegroundTextBrush));
    }
  }

  public string ForegroundTextLabel => Strings.LabelForegroundTextColon;

  public SolidColorBrush HighlightedItemBackgroundBrush
  {
    get => this.highlightedItemBackgroundBrush;
    set
    {
      this.highlightedItemBackgroundBrush = value;
      this.NotifyOfPropertyChange((() => this.HighlightedItemBackgroundBrush));
    }
  }

  public string HighlightedItemBackgroundLabel => 
        Strings.LabelHighlightedBackgroundColon;

  public SolidColorBrush HighlightedItemBorderBrush
  {
    get => this.highlightedItemBorderBrush;
    set
    {
      this.highlightedItemBorderBrush = value;
      this.NotifyOfPropertyChange((() => this.HighlightedItemBorderBrush));
    }
  }

  public string HighlightedItemBorderLabel => Strings.LabelHighlightedBorderColon;

  public SolidColorBrush LightBackgroundBrush
  {
    get => this.lightBackgroundBrush;
    set
    {
      this.lightBackgroundBrush = value;
      this.NotifyOfPropertyChange((() => this.LightBackgroundBrush));
    }
  }

  public string LightBackgroundLabel => Strings.LabelLightBackgroundColon;

  public SolidColorBrush MenuBorderBrush
  {
    get => this.menuBorderBrush;
    set
    {
      this.menuBorderBrush = value;
      this.NotifyOfPropertyChange((() => this.MenuBorderBrush));
    }
  }

  public string MenuBorderLabel => Strings.LabelMenuBorderColon;

  /// <summary>
  /// Setting this always reapplies the theme at the new index to all eight brushes, even when the
  /// index is unchanged, so colours picked by hand are replaced. The value must be a valid index
  /// into ColorThemes, because ApplySelectedTheme indexes it directly.
  /// </summary>
  public int SelectedIndex
  {
    get => this.selectedIndex;
    set
    {
      this.selectedIndex = value;
      this.NotifyOfPropertyChange((() => this.SelectedIndex));
      this.ApplySelectedTheme();
    }
  }

  public SolidColorBrush SelectedItemBackgroundBrush
  {
    get => this.selectedItemBackgroundBrush;
    set
    {
      this.selectedItemBackgroundBrush = value;
      this.NotifyOfPropertyChange((() => this.SelectedItemBackgroundBrush));
    }
  }

  public string SelectedItemBackgroundLabel => 
        Strings.LabelSelectedItemBackgroundColon;

  public SolidColorBrush WindowBorderBrush
  {
    get => this.windowBorderBrush;
    set
    {
      this.windowBorderBrush = value;
      this.NotifyOfPropertyChange((() => this.WindowBorderBrush));
    }
  }

  public string WindowBorderLabel => Strings.LabelWindowBorderColon;

  public OptionsColorsPageViewModel()
    : base(Strings.LabelColors)
  {
    // The preset themes are copied into the bindable list that the view shows and that
    // SelectedIndex indexes.
    this.colorThemes = new BindableCollection<ColorTheme>((ColorTheme.Themes));
    // Theme built from the colours stored in settings, with an empty name. It is used only to
    // compare against the presets.
    ColorTheme currentTheme = new ColorTheme(string.Empty, Root.DataManager.Settings.LightBackgroundColor, Root.DataManager.Settings.WindowBorderColor, Root.DataManager.Settings.DarkBackgroundColor, Root.DataManager.Settings.MenuBorderColor, Root.DataManager.Settings.HighlightedBackgroundColor, Root.DataManager.Settings.ForegroundColor, Root.DataManager.Settings.HighlightedBorderColor, Root.DataManager.Settings.SelectedBackgroundColor);
    bool found = false;
    // Walks the presets in order and compares all eight colours one by one. The first preset whose
    // colours all equal the stored ones is selected.
    using (IEnumerator<ColorTheme> enumerator = this.ColorThemes.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        ColorTheme current = enumerator.Current;
        System.Drawing.Color color = currentTheme.LightBackgroundColor;
        if (color.Equals(current.LightBackgroundColor))
        {
          color = currentTheme.WindowBorderColor;
          if (color.Equals(current.WindowBorderColor))
          {
            color = currentTheme.DarkBackgroundColor;
            if (color.Equals(current.DarkBackgroundColor))
            {
              color = currentTheme.MenuBorderColor;
              if (color.Equals(current.MenuBorderColor))
              {
                color = currentTheme.HighlightedBackgroundColor;
                if (color.Equals(current.HighlightedBackgroundColor))
                {
                  color = currentTheme.ForegroundColor;
                  if (color.Equals(current.ForegroundColor))
                  {
                    color = currentTheme.HighlightedBorderColor;
                    if (color.Equals(current.HighlightedBorderColor))
                    {
                      color = currentTheme.SelectedBackgroundColor;
                      if (color.Equals(current.SelectedBackgroundColor))
                      {
                        // Assigning through the property applies the matched preset's colours to
                        // the brushes before the loop stops.
                        this.SelectedIndex = this.ColorThemes.IndexOf(current);
                        found = true;
                        break;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    // When a preset matched, the brushes were already filled by the SelectedIndex setter.
    if (found)
      return;
    // No preset matches, so slot 0 is replaced by a theme named with the custom label that holds
    // the stored colours. Selecting it fills the brushes with those colours, so the page shows
    // exactly what is saved.
    this.ColorThemes[0] = new ColorTheme(Strings.LabelCustom, Root.DataManager.Settings.LightBackgroundColor, Root.DataManager.Settings.WindowBorderColor, Root.DataManager.Settings.DarkBackgroundColor, Root.DataManager.Settings.MenuBorderColor, Root.DataManager.Settings.HighlightedBackgroundColor, Root.DataManager.Settings.ForegroundColor, Root.DataManager.Settings.HighlightedBorderColor, Root.DataManager.Settings.SelectedBackgroundColor);
    this.SelectedIndex = 0;
  }

  public override void AttachView(object view, object context = null)
  {
    // The base call runs on every attach; only the handler setup below is guarded.
    base.AttachView(view, context);
    if (this.viewAttached)
      return;
    // Label handlers are subscribed only when this call returns true. viewAttached is set in both
    // branches, so after the first attach this call is not made again.
    if (global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy())
    {
      // Every Label in the view gets a handler. ToList takes a snapshot of the labels before the
      // subscribing starts.
      foreach (Label visual in ViewModelBase.GetVisuals(this.View).OfType<Label>().ToList<Label>())
      {
        // Local copy captured by the handler, so each lambda reads the Name of its own label.
        Label label = visual;
        label.PreviewMouseDown += (s, e) =>
        {
          // The label's Name selects which brush to edit, and a label with any other name does
          // nothing on click. Each case sends the brush's current colour through the dialog and
          // wraps the result in a new brush. A cancelled dialog returns the same colour, so the
          // brush is replaced by an equal one.
          switch (label.Name)
          {
            case "SetWindowBorder":
              this.WindowBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.WindowBorderBrush.Color))));
              break;
            case "SetMenuBorder":
              this.MenuBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.MenuBorderBrush.Color))));
              break;
            case "SetForeground":
              this.ForegroundTextBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.ForegroundTextBrush.Color))));
              break;
            case "SetLightBackground":
              this.LightBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.LightBackgroundBrush.Color))));
              break;
            case "SetDarkBackground":
              this.DarkBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.DarkBackgroundBrush.Color))));
              break;
            case "SetHighlightedItemBackground":
              this.HighlightedItemBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.HighlightedItemBackgroundBrush.Color))));
              break;
            case "SetHighlightedItemBorder":
              this.HighlightedItemBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.HighlightedItemBorderBrush.Color))));
              break;
            case "SetSelectedItemBackground":
              this.SelectedItemBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(this.PickColor(OptionsColorsPageViewModel.ToDrawingColor(this.SelectedItemBackgroundBrush.Color))));
              break;
          }
        };
      }
      this.viewAttached = true;
    }
    else
      this.viewAttached = true;
  }

  /// <summary>
  /// Shows a fully opened Windows Forms colour dialog that starts at the given colour. It returns
  /// the chosen colour, or the input colour unchanged when the dialog is not closed with OK.
  /// </summary>
  private System.Drawing.Color PickColor(System.Drawing.Color color)
  {
    using (WinForms.ColorDialog colorDialog = new WinForms.ColorDialog()
    {
      AnyColor = true,
      FullOpen = true,
      Color = color
    })
    {
      if (colorDialog.ShowDialog() != WinForms.DialogResult.OK)
        return color;
      // Already on index 0, so there is nothing to change in the selection.
      if (this.SelectedIndex == 0)
        return colorDialog.Color;
      // A hand-picked colour moves the selection to index 0. The field is written directly and
      // only a change notice is sent, because the SelectedIndex setter would reapply the theme at
      // 0 and overwrite the other seven brushes.
      this.selectedIndex = 0;
      this.NotifyOfPropertyChange((() => this.SelectedIndex));
      return colorDialog.Color;
    }
  }

  /// <summary>
  /// Writes all eight brush colours to settings, whatever SelectedIndex holds, so the stored
  /// colours are exactly the ones on screen.
  /// </summary>
  public override void Save()
  {
    Root.DataManager.Settings.DarkBackgroundColor = OptionsColorsPageViewModel.ToDrawingColor(this.DarkBackgroundBrush.Color);
    Root.DataManager.Settings.ForegroundColor = OptionsColorsPageViewModel.ToDrawingColor(this.ForegroundTextBrush.Color);
    Root.DataManager.Settings.HighlightedBackgroundColor = OptionsColorsPageViewModel.ToDrawingColor(this.HighlightedItemBackgroundBrush.Color);
    Root.DataManager.Settings.HighlightedBorderColor = OptionsColorsPageViewModel.ToDrawingColor(this.HighlightedItemBorderBrush.Color);
    Root.DataManager.Settings.LightBackgroundColor = OptionsColorsPageViewModel.ToDrawingColor(this.LightBackgroundBrush.Color);
    Root.DataManager.Settings.MenuBorderColor = OptionsColorsPageViewModel.ToDrawingColor(this.MenuBorderBrush.Color);
    Root.DataManager.Settings.SelectedBackgroundColor = OptionsColorsPageViewModel.ToDrawingColor(this.SelectedItemBackgroundBrush.Color);
    Root.DataManager.Settings.WindowBorderColor = OptionsColorsPageViewModel.ToDrawingColor(this.WindowBorderBrush.Color);
  }

  /// <summary>
  /// Copies alpha and the three channels. For example, a Media colour A=255, R=255, G=0, B=0
  /// becomes Drawing FromArgb(255, 255, 0, 0).
  /// </summary>
  private static System.Drawing.Color ToDrawingColor(System.Windows.Media.Color color) => System.Drawing.Color.FromArgb((int) color.A, (int) color.R, (int) color.G, (int) color.B);

  /// <summary>
  /// Reverse of ToDrawingColor. Both types hold byte channels, so a round trip keeps every value.
  /// </summary>
  private static Color ToMediaColor(System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);

  /// <summary>
  /// Replaces all eight brushes with those of ColorThemes[SelectedIndex], and each setter raises
  /// its own change notice.
  /// </summary>
  private void ApplySelectedTheme()
  {
    ColorTheme colorTheme = this.ColorThemes[this.SelectedIndex];
    this.DarkBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.DarkBackgroundColor));
    this.ForegroundTextBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.ForegroundColor));
    this.HighlightedItemBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.HighlightedBackgroundColor));
    this.HighlightedItemBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.HighlightedBorderColor));
    this.LightBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.LightBackgroundColor));
    this.MenuBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.MenuBorderColor));
    this.SelectedItemBackgroundBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.SelectedBackgroundColor));
    this.WindowBorderBrush = new SolidColorBrush(OptionsColorsPageViewModel.ToMediaColor(colorTheme.WindowBorderColor));
  }
}
