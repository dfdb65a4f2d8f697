/*
 * Backs a wizard page that asks whether and which bezels to download, offering four fixed
 * DownloadOption choices that differ in whether system and theme bezels are fetched and which is
 * preferred. The constructor preselects an option from a saved settings index, and the
 * DownloadBezels toggle resets the choice to the first option or clears it. On activation the page
 * checks other wizard pages to decide whether bezels apply, and advances the wizard past itself if
 * not. While active it lazily builds two example images from embedded bitmaps, and on cancel or
 * deactivation it drops them so they are rebuilt on the next visit.
 */
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
  public class BezelProjectWizardPageViewModel : WizardPageViewModelBase {

    public bool DownloadBezels {
      get => _DownloadBezels;
      set {
        _DownloadBezels = value;
        // Turning the toggle on always resets the selection to the first option, discarding any
        // earlier choice; turning it off leaves no selection.
        this.SelectedOption = _DownloadBezels ? this.DownloadOptions?.FirstOrDefault() : null;
        NotifyOfPropertyChange(() => DownloadBezels);
      }
    }
    private bool _DownloadBezels;

    public string DownloadBezelsLabel
      => Strings.LabelDownloadBezels;

    public BindableCollection<DownloadOption> DownloadOptions
      => _DownloadOptions;

    public bool IsApplicable {
      get {
        // The page applies when RetroArch is being installed, when the chosen emulator path ends
        // in one of the listed executables (case-insensitive), or when the wizard contains the
        // MAME full-set or metadata-source page; the `== true` checks make a missing wizard, page
        // or path count as not matching.
        if( this.WizardViewModel?.GetPage<ImportWizardInstallRetroArchViewModel>()?.InstallRetroArch == true )
          return true;
        var emulatorPage = this.WizardViewModel?.GetPage<ImportWizardEmulatorViewModel>();
        if( emulatorPage != null ) {
          if( emulatorPage.Emulator?.ApplicationPath?.EndsWith( "retroarch.exe", System.StringComparison.InvariantCultureIgnoreCase ) == true || 
            emulatorPage.Emulator?.ApplicationPath?.EndsWith( "mame.exe", System.StringComparison.InvariantCultureIgnoreCase ) == true ||
            emulatorPage.Emulator?.ApplicationPath?.EndsWith( "mame64.exe", System.StringComparison.InvariantCultureIgnoreCase ) == true ||
            emulatorPage.Emulator?.ApplicationPath?.EndsWith( "mameui.exe", System.StringComparison.InvariantCultureIgnoreCase ) == true ) {
            return true;
          }
        }
        if( this.WizardViewModel?.GetPage<MameFullSetWizardEmulatorViewModel>() != null )
          return true;
        return ( this.WizardViewModel?.GetPage<DownloadMetadataMediaMetadataSourcePageViewModel>() != null );
      }
    }

    public string PageHeader
      => Strings.MessageBezelProjectWizardDescription;

    public DownloadOption SelectedOption {
      get => _SelectedOption;
      set {
        _SelectedOption = value;
        NotifyOfPropertyChange(() => SelectedOption);
      }
    }

    public ImageSource SystemExample {
      // Returns null while inactive so the bitmap is not decoded for a hidden page; otherwise it
      // is decoded once and cached in the field until cleared.
      get => _IsInactive ? null : _SystemExample ?? (_SystemExample = ImageProcessor.BuildSourceFromBitmap(Desktop.Properties.Resources.BpSystemExample));
      set {
        _SystemExample = value;
        NotifyOfPropertyChange(() => SystemExample);
      }
    }

    public string SystemExampleLabel
      => Strings.LabelSystemBezelExampleColon;

    public ImageSource ThemeExample {
      get => _IsInactive ? null : _ThemeExample ?? (_ThemeExample = ImageProcessor.BuildSourceFromBitmap(Desktop.Properties.Resources.BpThemeExample));
      set {
        _ThemeExample = value;
        NotifyOfPropertyChange(() => ThemeExample);
      }
    }

    public string ThemeExampleLabel
      => Strings.LabelThemeBezelExampleColon;

    public ICommand ViewFullScreenCommand
      => new ViewImageFullscreenCommand();

    public string WhatDoYouWantToDownloadLabel
      => Strings.LabelWhatDoYouWantToDownloadQuestion;

    public BezelProjectWizardPageViewModel() {
      this.Title = Strings.LabelDownloadBezelsFromTheBezelProject;
      // The saved settings value is used below as an index into this list, so its order matters.
      _DownloadOptions = new BindableCollection<DownloadOption>(
        new[] {
          new DownloadOption(Strings.LabelThemeBezelsFallbackToSystem,   downloadSystem: true,  downloadTheme: true, preferTheme: true),
          new DownloadOption(Strings.LabelSystemBezelsFallbackToTheme,  downloadSystem: true, downloadTheme: true, preferTheme: false),
          new DownloadOption(Strings.LabelOnlyThemeBezels, downloadSystem: false, downloadTheme: true, preferTheme: true),
          new DownloadOption(Strings.LabelOnlySystemBezels,      downloadSystem: true,  downloadTheme: false, preferTheme: true)
        }
      );
      // A missing settings object gives -1; any index outside 0 to 3, such as -1 or 4, leaves
      // bezels off with no selection.
      var selectedIndex = Root.DataManager.Settings?.ImportDefaultBezelProjectOption ?? -1;
      if( selectedIndex >= 0 && selectedIndex < this.DownloadOptions.Count ) {
        // Writes the field rather than the property because the setter would replace the saved
        // selection with the first option.
        _DownloadBezels = true;
        this.SelectedOption = this.DownloadOptions[selectedIndex];
      } else {
        // Going through the setter also sets SelectedOption to null and raises change
        // notifications.
        this.DownloadBezels = false;
      }
    }

    private bool _IsInactive = true;

    /// <summary>
    /// On success the inactive flag is lifted first, so the notifications make the bound getters
    /// build the images.
    /// </summary>
    public override void OnActivated() {
      if( IsApplicable ) {
        _IsInactive = false;
        NotifyOfPropertyChange( () => SystemExample );
        NotifyOfPropertyChange( () => ThemeExample );
      } else {
        this.WizardViewModel?.NextPage();
      }
    }

    public override void OnCancelled() {
      // The flag is set before clearing so that later reads of the getters return null instead of
      // re-creating the images.
      _IsInactive = true;
      this.SystemExample = null;
      this.ThemeExample = null;
    }

    /// <summary>
    /// Same teardown as cancel: images are released and rebuilt on the next activation.
    /// </summary>
    public override void OnDeactivated() {
      _IsInactive = true;
      this.SystemExample = null;
      this.ThemeExample = null;
    }

    /// <summary>
    /// Any state, including bezels turned off, passes validation.
    /// </summary>
    public override bool Validate()
      => true;

    private DownloadOption _SelectedOption;
    private ImageSource _SystemExample;
    private ImageSource _ThemeExample;
    private readonly BindableCollection<DownloadOption> _DownloadOptions;

    /// <summary>
    /// Immutable choice; ToString returns the display string so it shows as text where no template
    /// is used.
    /// </summary>
    public class DownloadOption {

      public string DisplayString
        => m_DisplayString;

      public bool DownloadSystemBezels
        => m_DownloadSystem;

      public bool DownloadThemeBezels
        => m_DownloadTheme;

      public bool PreferThemeBezels
        => m_PreferTheme;

      public DownloadOption( string displayString, bool downloadSystem, bool downloadTheme, bool preferTheme ) {
        m_DisplayString = displayString;
        m_DownloadSystem = downloadSystem;
        m_DownloadTheme = downloadTheme;
        m_PreferTheme = preferTheme;
      }

      public override string ToString() => this.DisplayString;

      private readonly string m_DisplayString;
      private readonly bool m_DownloadSystem;
      private readonly bool m_DownloadTheme;
      private readonly bool m_PreferTheme;
    }
  }
}
