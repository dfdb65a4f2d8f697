/*
 * Backs the default background options page, which shows four choices as bool properties: desktop
 * wallpaper, box art, a custom image file, or the default background. The constructor derives the
 * flags and the path from settings. AttachView finds the path text box and the custom radio button
 * by name, so that checking the radio button focuses the box. Browse fills the path from a file
 * dialog, and Save writes the wallpaper flag, the box art flag and the path back to settings.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

public class OptionsDefaultBackgroundViewModel : OptionsPageViewModelBase
{
  private bool useBoxArt;

  private bool useCustom;

  private bool useDefault;

  private bool useDesktopWallpaper;

  private string customImagePath;

  /// <summary>
  /// Found by name in AttachView. It stays null when the view has no TextBox named CustomImagePath,
  /// and then OnUseCustomChecked does nothing.
  /// </summary>
  private System.Windows.Controls.TextBox customImagePathTextBox;

  public string BrowseLabel => Strings.LabelBrowseEllipsis;

  public string CustomImagePath
  {
    get => this.customImagePath;
    set
    {
      this.customImagePath = value;
      this.NotifyOfPropertyChange((() => this.CustomImagePath));
    }
  }

  public bool UseBoxArt
  {
    get => this.useBoxArt;
    set
    {
      this.useBoxArt = value;
      this.NotifyOfPropertyChange((() => this.UseBoxArt));
    }
  }

  public string UseBoxArtLabel => Strings.LabelUseBlownUpBoxArt;

  public bool UseCustom
  {
    get => this.useCustom;
    set
    {
      this.useCustom = value;
      // Turning the custom choice off also empties the path, so an unchecked custom option leaves
      // no path behind.
      if (!this.useCustom)
        this.CustomImagePath = string.Empty;
      this.NotifyOfPropertyChange((() => this.UseCustom));
    }
  }

  public string UseCustomLabel => Strings.LabelUseCustomImage;

  public bool UseDefault
  {
    get => this.useDefault;
    set
    {
      this.useDefault = value;
      this.NotifyOfPropertyChange((() => this.UseDefault));
    }
  }

  public string UseDefaultLabel => Strings.LabelUseValtaLorDefaultBackground;

  public bool UseDesktopWallpaper
  {
    get => this.useDesktopWallpaper;
    set
    {
      this.useDesktopWallpaper = value;
      this.NotifyOfPropertyChange((() => this.UseDesktopWallpaper));
    }
  }

  public string UseDesktopWallpaperLabel => Strings.LabelUseDesktopWallpaper;

  public OptionsDefaultBackgroundViewModel()
    : base(Strings.ValueDefault)
  {
    // A null setting counts as false.
    this.UseDesktopWallpaper = Root.DataManager.Settings.BackgroundWallpaper.HasValue ? Root.DataManager.Settings.BackgroundWallpaper.Value : false;
    this.UseBoxArt = Root.DataManager.Settings.BackgroundBoxArt.HasValue ? Root.DataManager.Settings.BackgroundBoxArt.Value : false;
    // UseCustom is set before the path, because setting it to false empties CustomImagePath. The
    // path is then filled from the same setting, or left empty.
    this.UseCustom = !string.IsNullOrEmpty(Root.DataManager.Settings.BackgroundImage);
    this.CustomImagePath = !string.IsNullOrEmpty(Root.DataManager.Settings.BackgroundImage) ? Root.DataManager.Settings.BackgroundImage : string.Empty;
    // Default applies only when none of the other three choices do. For example, wallpaper false,
    // box art false and no stored image give UseDefault true.
    this.UseDefault = !this.UseDesktopWallpaper && !this.UseBoxArt && !this.UseCustom;
  }

  public override void AttachView(object view, object context = null)
  {
    base.AttachView(view, context);
    // Views that are not DependencyObjects get no lookup.
    if (!(view is DependencyObject dependencyObject))
      return;
    if (LogicalTreeHelper.FindLogicalNode(dependencyObject, "CustomImagePath") is System.Windows.Controls.TextBox textBox)
      this.customImagePathTextBox = textBox;
    // Without a radio button named UseCustom no focus handler is attached, but the text box found
    // above is still kept.
    if (!(LogicalTreeHelper.FindLogicalNode(dependencyObject, "UseCustom") is RadioButton radioButton))
      return;
    radioButton.Checked += new System.Windows.RoutedEventHandler(this.OnUseCustomChecked);
  }

  /// <summary>
  /// Lets the user pick one file. Cancelling, or a null dialog result, leaves CustomImagePath
  /// unchanged. The chosen name is passed through FileHelper.GetRelativePath before it is stored.
  /// </summary>
  public void Browse()
  {
    OpenFileDialog openFileDialog = new OpenFileDialog();
    openFileDialog.Multiselect = false;
    openFileDialog.Filter = "Image Files(*.gif; *.jpg; *.jpeg; *.bmp; *.wmf; *.png)| *.gif; *.jpg; *.jpeg; *.bmp; *.wmf; *png | All Files(*.*) | *.*";
    if (!openFileDialog.ShowDialog().GetValueOrDefault())
      return;
    this.CustomImagePath = FileHelper.GetRelativePath(openFileDialog.FileName, null);
  }

  /// <summary>
  /// UseDefault itself is not written; the constructor derives it again from the other three
  /// settings.
  /// </summary>
  public override void Save()
  {
    Root.DataManager.Settings.BackgroundWallpaper = new bool?(this.UseDesktopWallpaper);
    Root.DataManager.Settings.BackgroundBoxArt = new bool?(this.UseBoxArt);
    Settings settings = Root.DataManager.Settings;
    string str;
    // The path is kept only while UseCustom is true, and a null path is saved as empty.
    if (!this.UseCustom)
      str = string.Empty;
    else
      str = this.CustomImagePath ?? string.Empty;
    settings.BackgroundImage = str;
  }

  /// <summary>
  /// Moves keyboard focus to the path box when the custom option becomes checked.
  /// </summary>
  private void OnUseCustomChecked(object sender, RoutedEventArgs e)
  {
    System.Windows.Controls.TextBox textBox = this.customImagePathTextBox;
    if (textBox == null)
      return;
    textBox.Focus();
  }
}
