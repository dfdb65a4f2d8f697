/*
 * Backs the visual options page by building the list of theme names, tracking the chosen theme and
 * writing it to Root.DataManager.Settings when Save runs. When
 * BroadcasterObserverID.AssetTransformerProxy() returns true, the names are the subfolders of
 * LBThemes under NamingHelper.RootFolder and the options are enabled. Otherwise only "Default" and
 * "Old Default" are offered and the premium message is visible. Setting Theme also tells the
 * shared boxes page whether "Default" is selected.
 */
#nullable disable
using ValtaLor.Identifiers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class OptionsVisualsPageViewModel : OptionsPageViewModelBase
  {
    private string theme;
    private readonly OptionsBoxesPageViewModel boxesPage;
    private readonly List<string> themes;

    public OptionsVisualsPageViewModel(OptionsBoxesPageViewModel boxesPage)
      : base(Strings.LabelMainWindowTheme)
    {
      this.boxesPage = boxesPage;
      List<string> stringList;
      if (!BroadcasterObserverID.AssetTransformerProxy())
      {
        stringList = new List<string>() { "Default", "Old Default" };
      }
      else
      {
        string rootFolder = NamingHelper.RootFolder;
        // Path.GetFileName keeps only the last folder name, so ...\LBThemes\Dark becomes Dark. The
        // LBThemes folder must exist, since Directory.GetDirectories throws otherwise.
        stringList = Directory.GetDirectories(Path.Combine(rootFolder, "LBThemes")).Select<string, string>(new Func<string, string>(Path.GetFileName)).ToList<string>();
      }
      this.themes = stringList;
      // This goes through the setter, so boxesPage must already be assigned, because the setter
      // updates its IsDefaultTheme.
      this.Theme = Root.DataManager.Settings.Theme;
    }

    public Brush BackgroundBrush => SystemColors.WindowBrush;

    public string ThemeLabel => Strings.LabelThemeColon;

    public string RestartLabel => Strings.LabelThemeRestartRequired;

    public string PremiumMessageLabel => Strings.LabelCustomThemesOnlyAvailableInPremium;

    public string PremiumLinkLabel => Strings.LabelPremiumLink;

    public Visibility PremiumMessageVisibility
    {
      get => BroadcasterObserverID.AssetTransformerProxy() ? Visibility.Collapsed : Visibility.Visible;
    }

    public bool OptionsEnabled => BroadcasterObserverID.AssetTransformerProxy();

    public List<string> Themes => this.themes;

    public string Theme
    {
      get => this.theme;
      set
      {
        // An unchanged value returns early, with no notification and no boxes page update.
        if (!(value != this.theme))
          return;
        this.theme = value;
        this.NotifyOfPropertyChange<string>(() => this.Theme);
        this.boxesPage.IsDefaultTheme = value == "Default";
      }
    }

    public override void Save()
    {
      Root.DataManager.Settings.Theme = this.Theme;
    }
  }
}
