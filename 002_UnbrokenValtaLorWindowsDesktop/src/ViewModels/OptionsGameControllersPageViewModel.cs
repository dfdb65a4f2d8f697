namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

/// <summary>The game controllers known to the library, listed by name, with the button that opens the screen managing them.</summary>
public class OptionsGameControllersPageViewModel : OptionsPageViewModelBase
{
    public OptionsGameControllersPageViewModel()
        : base(Strings.LabelGameControllers)
    {
    }

    public List<string> GameControllers =>
        Root.DataManager.GameControllers.Values.Select(c => c.Name).OrderBy(n => n, System.StringComparer.CurrentCultureIgnoreCase).ToList();

    public string ManageGameControllersLabel => Strings.LabelManageGameControllersEllipsis;

    public void ManageGameControllers()
    {
        Threading.Invoke(() =>
        {
            new WindowManager().ShowDialog(new ManageGameControllersViewModel());
            NotifyOfPropertyChange(() => GameControllers);
        }, DispatcherPriority.Input);
    }

    public override void Save()
    {
        // The controllers are saved by their own screen.
    }
}
