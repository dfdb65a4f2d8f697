/*
 * Holds the launch settings of the game being added or edited: the application or ROM path and its
 * parameters, plus a separate configuration program and its parameters. OnFormLoad copies them
 * from the root model's Game, and Save writes them back. During OnFormLoad the page also
 * subscribes to the additional-apps, ScummVM and emulation pages, so choices made there can refill
 * or disable fields here. Disabling the whole page clears all four fields. Disabling only the
 * bottom controls clears the parameters and configuration but keeps the path, which then serves as
 * the emulator's ROM file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class AddEditGameLaunchingPageViewModel : AddEditGamePageViewModelBase
  {
    #region Members

    private AddEditGameEmulationPageViewModel emulationPage;

    private AddEditGameMetadataPageViewModel metadataPage;

    private string applicationParameters;

    private string applicationPath;

    private string applicationPathLabel;

    private bool bottomControlsEnabled;

    private string configurationParameters;

    private string configurationPath;

    private string disabledReason;

    private bool entirePageEnabled;

    /// <summary>
    /// Not shown in the UI; it is carried from the loaded game or from a default additional app and
    /// written back in Save. Blank values are stored as null.
    /// </summary>
    private string gogAppId;

    #endregion

    #region Properties

    public string ApplicationParameters
    {
      get => this.applicationParameters;
      set
      {
        this.applicationParameters = value;
        this.NotifyOfPropertyChange(() => this.ApplicationParameters);
      }
    }

    public string ApplicationParametersLabel => Strings.LabelApplicationCommandLineParametersColon;

    public string ApplicationPath
    {
      get => this.applicationPath;
      set
      {
        this.applicationPath = value;
        this.NotifyOfPropertyChange(() => this.ApplicationPath);
      }
    }

    /// <summary>
    /// A new command is built on each read, so the dialog opens in the folder of the current path.
    /// If the path is blank, it gets an empty start folder.
    /// </summary>
    public BrowseFileCommand ApplicationPathBrowseCommand => new BrowseFileCommand(this.HandleApplicationPathSelected, Strings.LabelAllFilesBrowseFilter, string.IsNullOrWhiteSpace(this.ApplicationPath) ? string.Empty : Path.GetDirectoryName(FileHelper.GetFullPath(this.ApplicationPath)));

    public string ApplicationPathLabel
    {
      get => this.applicationPathLabel;
      set
      {
        this.applicationPathLabel = value;
        this.NotifyOfPropertyChange(() => this.ApplicationPathLabel);
      }
    }

    public bool BottomControlsEnabled
    {
      get => this.bottomControlsEnabled;
      set
      {
        // Is ANDed with EntirePageEnabled, so while the whole page is disabled the bottom controls
        // stay off whatever is assigned.
        this.bottomControlsEnabled = value && this.EntirePageEnabled;
        // Clears the parameter and configuration values so that a disabled section saves empty
        // strings instead of stale values.
        if(!this.bottomControlsEnabled)
        {
          this.ApplicationParameters = string.Empty;
          this.ConfigurationPath = string.Empty;
          this.ConfigurationParameters = string.Empty;
        }
        this.NotifyOfPropertyChange(() => this.BottomControlsEnabled);
      }
    }

    public string BrowseLabel => Strings.LabelBrowse + "...";

    public string ConfigurationParameters
    {
      get => this.configurationParameters;
      set
      {
        this.configurationParameters = value;
        this.NotifyOfPropertyChange(() => this.ConfigurationParameters);
      }
    }

    public string ConfigurationParametersLabel => Strings.LabelConfigurationCommandLineParametersColon;

    public string ConfigurationPath
    {
      get => this.configurationPath;
      set
      {
        this.configurationPath = value;
        this.NotifyOfPropertyChange(() => this.ConfigurationPath);
      }
    }

    public BrowseFileCommand ConfigurationPathBrowseCommand => new BrowseFileCommand(this.HandleConfigurationPathSelected, Strings.LabelAllFilesBrowseFilter, string.IsNullOrWhiteSpace(this.ConfigurationPath) ? string.Empty : Path.GetDirectoryName(FileHelper.GetFullPath(this.ConfigurationPath)));

    public string ConfigurationPathLabel => Strings.LabelConfigurationApplicationPathColon;

    public string DisabledReason
    {
      get => this.disabledReason;
      set
      {
        this.disabledReason = value;
        this.NotifyOfPropertyChange(() => this.DisabledReason);
      }
    }

    public bool EntirePageEnabled
    {
      get => this.entirePageEnabled;
      set
      {
        this.entirePageEnabled = value;
        if(!this.entirePageEnabled)
        {
          this.ApplicationPath = string.Empty;
          this.ApplicationParameters = string.Empty;
          this.ConfigurationPath = string.Empty;
          this.configurationParameters = string.Empty;
        }
        // Also announces BottomControlsEnabled so that bindings re-read it. Turning the page back
        // on does not change the stored bottom flag; only a later assignment to
        // BottomControlsEnabled does that.
        this.NotifyOfPropertyChange(() => this.BottomControlsEnabled);
        this.NotifyOfPropertyChange(() => this.EntirePageEnabled);
      }
    }
    #endregion

    #region Constructors

    public AddEditGameLaunchingPageViewModel() : base(Strings.LabelLaunchingBare)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies a default additional app into the main launch fields. Its command line is taken only
    /// when it does not use an emulator, because parameters are not used here under emulation.
    /// </summary>
    private void HandleAdditionalAppMadeDefault(AdditionalApplication item)
    {
      if(item == null)
        return;
      this.ApplicationPath = item.ApplicationPath ?? string.Empty;
      if(!item.UseEmulator)
        this.ApplicationParameters = item.CommandLine;
      this.gogAppId = string.IsNullOrWhiteSpace(item.GogAppId) ? null : item.GogAppId;
    }

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.metadataPage = rootModel.GetChild<AddEditGameMetadataPageViewModel>();
      // The whole page must be enabled first, because the BottomControlsEnabled setter ANDs with
      // EntirePageEnabled.
      this.EntirePageEnabled = true;
      this.BottomControlsEnabled = true;
      this.DisabledReason = string.Empty;
      this.ApplicationPathLabel = Strings.LabelApplicationPath;
      this.ApplicationPath = rootModel.Game.UseScummVm ? string.Empty : rootModel.Game.ApplicationPath ?? string.Empty;
      // Parameters and configuration load only for a plain game with neither ScummVM nor an
      // emulator id. Otherwise they start empty, which matches the disabled state set below.
      this.ApplicationParameters = !rootModel.Game.UseScummVm && string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) ? rootModel.Game.CommandLine ?? string.Empty : string.Empty;
      this.ConfigurationPath = !rootModel.Game.UseScummVm && string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) ? rootModel.Game.ConfigurationPath ?? string.Empty : string.Empty;
      this.ConfigurationParameters = !rootModel.Game.UseScummVm && string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) ? rootModel.Game.ConfigurationCommandLine ?? string.Empty : string.Empty;
      AddEditGameAdditionalAppsPageViewModel child = rootModel.GetChild<AddEditGameAdditionalAppsPageViewModel>();
      // The handlers are attached during load, so events raised before OnFormLoad do not reach
      // this page.
      if(child != null)
        child.OnAdditionalAppMadeDefault += new Action<AdditionalApplication>(this.HandleAdditionalAppMadeDefault);
      if(!rootModel.Game.UseScummVm)
      {
        if(!string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId))
        {
          this.BottomControlsEnabled = false;
          this.DisabledReason = Strings.MessageDisabledControlsCannotBeEnabledWithEmulation;
        }
      }
      else
      {
        this.EntirePageEnabled = false;
        this.DisabledReason = Strings.MessageDisabledControlsCannotBeEnabledWithScummVM;
      }
      AddEditGameScummVmPageViewModel child1 = rootModel.GetChild<AddEditGameScummVmPageViewModel>();
      if(child1 != null)
        child1.OnUseScummVmChanged += new Action<bool>(this.HandleUseScummVmChanged);
      this.emulationPage = rootModel.GetChild<AddEditGameEmulationPageViewModel>();
      if(this.emulationPage != null)
        this.emulationPage.OnUseEmulatorChanged += new Action<bool>(this.HandleUseEmulatorChanged);
      this.gogAppId = string.IsNullOrWhiteSpace(rootModel.Game?.GogAppId) ? null : rootModel.Game.GogAppId;
    }

    /// <summary>
    /// Guesses a game title from the chosen file, or returns empty if the file does not exist.
    /// Executables take their parent folder name with underscores as spaces:
    /// "Games\Space_Quest\SQ.EXE" gives "Space Quest". With a MAME-titled emulator, the local MAME
    /// database is tried next. Otherwise bracketed tags are removed from the file name: "Sonic
    /// (USA) [!].zip" gives "Sonic".
    /// </summary>
    private string GetGameTitleByApplicationFileName()
    {
      if(!File.Exists(FileHelper.GetFullPath(this.ApplicationPath)))
        return string.Empty;
      string ext = Path.GetExtension(this.ApplicationPath);
      if(ext.Equals(".exe", StringComparison.OrdinalIgnoreCase) || ext.Equals(".com", StringComparison.OrdinalIgnoreCase) || ext.Equals(".bat", StringComparison.OrdinalIgnoreCase))
        return Path.GetFileName(Path.GetDirectoryName(this.ApplicationPath))?.Replace("_", " ") ?? string.Empty;
      if(this.emulationPage != null && this.emulationPage.UseEmulator && !string.IsNullOrWhiteSpace(this.emulationPage.EmulatorId) && Root.DataManager.Emulators.ContainsKey(this.emulationPage.EmulatorId) && Root.DataManager.Emulators[this.emulationPage.EmulatorId].Title.StartsWith("MAME", StringComparison.OrdinalIgnoreCase))
      {
        MameFileResult mameResult = LocalDb.GetMameFileResult(this.ApplicationPath, false, null);
        if(mameResult.Found)
          return mameResult.Name ?? string.Empty;
      }
      string name = Path.GetFileNameWithoutExtension(this.ApplicationPath) ?? this.ApplicationPath;
      name = Regex.Replace(name, @"\([^)]*\)", string.Empty);
      name = Regex.Replace(name, @"\[[^\]]*\]", string.Empty);
      name = Regex.Replace(name, @"\{[^}]*\}", string.Empty);
      // Each pass replaces pairs of spaces, so a run of n spaces becomes ceil(n/2). Three passes
      // reduce any run of up to eight spaces to one: 8 to 4 to 2 to 1.
      return name.Replace("  ", " ").Replace("  ", " ").Replace("  ", " ").Trim();
    }

    public override void Save(Game game)
    {
      game.ApplicationPath = this.ApplicationPath;
      game.CommandLine = this.ApplicationParameters;
      game.ConfigurationPath = this.ConfigurationPath;
      game.ConfigurationCommandLine = this.ConfigurationParameters;
      game.GogAppId = this.gogAppId;
    }

    /// <summary>
    /// Any combination of values is accepted, including empty paths.
    /// </summary>
    public override bool ValidateValues()
    {
      return true;
    }

    private void HandleApplicationPathSelected(string selectedPath)
    {
      this.ApplicationPath = selectedPath;
      // A title is derived only when the metadata page is available and its title is still blank,
      // so a title the user typed is never overwritten.
      if(string.IsNullOrWhiteSpace(this.ApplicationPath) || this.metadataPage == null || !string.IsNullOrWhiteSpace(this.metadataPage.GameTitle))
        return;
      this.metadataPage.GameTitle = this.GetGameTitleByApplicationFileName();
    }

    private void HandleConfigurationPathSelected(string selectedPath)
    {
      this.ConfigurationPath = selectedPath;
    }

    private void HandleUseScummVmChanged(bool visible)
    {
      // When ScummVM turns on, the whole page is disabled and cleared. When it turns off, the page
      // is enabled and the reason text is blanked.
      this.DisabledReason = visible ? Strings.MessageDisabledControlsCannotBeEnabledWithScummVM : string.Empty;
      this.EntirePageEnabled = !visible;
    }

    private void HandleUseEmulatorChanged(bool visible)
    {
      // Emulation keeps the path field enabled but relabels it as a ROM file, and disables and
      // clears the parameters and configuration.
      this.BottomControlsEnabled = !visible;
      this.DisabledReason = visible ? Strings.MessageDisabledControlsCannotBeEnabledWithEmulation : string.Empty;
      this.ApplicationPathLabel = visible ? Strings.LabelRomFileEmulationEnabled : Strings.LabelApplicationPath;
    }
    #endregion
  }
}
