namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Properties;

/// <summary>
/// The plugin manager: the Windows plugins of the online catalog, with the installed version of each; it can be
/// opened showing only the installed plugins that have updates.
/// </summary>
public class PluginManagerViewModel : ViewModelBase
{
    private readonly Plugin[] m_All;
    private bool m_ShowOnlyUpdates;

    public PluginManagerViewModel(bool showOnlyUpdates = false)
    {
        m_All = (Plugin.GetAllPlugins() ?? new System.Collections.Generic.List<Plugin>())
            .Where(p => p.OperatingSystemFamily == "Windows")
            .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
        m_ShowOnlyUpdates = showOnlyUpdates;
    }

    /// <summary>Opens the plugin manager on the plugins that have updates (from the "plugins pending updates" notification).</summary>
    public static void OpenToHasUpdates()
    {
        new WindowManager().ShowDialog(new PluginManagerViewModel(true));
    }

    public string Title => Strings.LabelOpenPluginManager;

    public string CloseLabel => Strings.LabelOk;

    public BindableCollection<Plugin> Plugins => new BindableCollection<Plugin>(m_ShowOnlyUpdates ? m_All.Where(p => p.HasUpdates) : m_All);

    public bool ShowOnlyUpdates
    {
        get => m_ShowOnlyUpdates;
        set
        {
            m_ShowOnlyUpdates = value;
            NotifyOfPropertyChange(() => ShowOnlyUpdates);
            NotifyOfPropertyChange(() => Plugins);
        }
    }

    public void Close()
    {
        (View as System.Windows.Window)?.Close();
    }
}
