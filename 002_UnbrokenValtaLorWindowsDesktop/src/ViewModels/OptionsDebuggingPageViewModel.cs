/*
 * Backs the debugging options page: one debug-logging flag, loaded from settings when the page is
 * constructed and written back by Save.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Windows.Media;
using Unbroken.ValtaLor.Properties;

public class OptionsDebuggingPageViewModel : OptionsPageViewModelBase
{
  private bool enableDebugLogs;

  public OptionsDebuggingPageViewModel()
    : base(Strings.LabelDebugging)
  {
    // The field is set directly, so construction raises no change notice.
    this.enableDebugLogs = Root.DataManager.Settings.DebugLog;
  }

  public Brush BackgroundBrush => System.Windows.SystemColors.WindowBrush;

  public string EnableDebugLogsLabel => Strings.LabelEnableDebugLogs;

  public string DebugLogsDescriptionLabel => Strings.LabelDebugLogsDescription;

  public bool EnableDebugLogs
  {
    get => this.enableDebugLogs;
    set
    {
      // An unchanged value is ignored, so no change notice is sent for it.
      if (value == this.enableDebugLogs)
        return;
      this.enableDebugLogs = value;
      this.NotifyOfPropertyChange((() => this.EnableDebugLogs));
    }
  }

  public override void Save() => Root.DataManager.Settings.DebugLog = this.enableDebugLogs;
}
