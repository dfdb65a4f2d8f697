namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>
/// Adds, renames and deletes the game controllers of the library. Changes are kept apart until Ok, which writes them into the
/// library (deleting a controller also drops the games' support entries for it) and saves it.
/// </summary>
public class ManageGameControllersViewModel : ViewModelBase
{
    private ControllerItem _selectedController;
    private string _newControllerName = string.Empty;

    public ManageGameControllersViewModel()
    {
        Controllers = new BindableCollection<ControllerItem>(
            Root.DataManager.GameControllers.Values.OrderBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(c => new ControllerItem(c.Id, c.Name, c.Category)));
    }

    public BindableCollection<ControllerItem> Controllers { get; }

    public ControllerItem SelectedController
    {
        get => _selectedController;
        set
        {
            _selectedController = value;
            NotifyOfPropertyChange(() => SelectedController);
            NotifyOfPropertyChange(() => CanDeleteController);
        }
    }

    public string NewControllerName
    {
        get => _newControllerName;
        set
        {
            _newControllerName = value ?? string.Empty;
            NotifyOfPropertyChange(() => NewControllerName);
            NotifyOfPropertyChange(() => CanAddController);
        }
    }

    public string Title => Strings.LabelGameControllers;

    public string AddControllerLabel => Strings.LabelAddController;

    public string DeleteControllerLabel => Strings.LabelDeleteController;

    public string OkLabel => Strings.LabelOk;

    public string CancelLabel => Strings.LabelCancel;

    public bool CanAddController => !string.IsNullOrWhiteSpace(NewControllerName);

    public bool CanDeleteController => SelectedController != null;

    /// <summary>Adds a controller of the typed name; a name already used is refused.</summary>
    public void AddController()
    {
        var name = NewControllerName.Trim();
        if (name.Length == 0)
            return;

        if (Controllers.Any(c => string.Equals(c.Name?.Trim(), name, StringComparison.CurrentCultureIgnoreCase)))
        {
            MessageBoxManager.ShowError(Strings.ErrorDuplicateController);
            return;
        }

        var item = new ControllerItem(null, name, GameControllerCategories.Gamepad);
        Controllers.Add(item);
        SelectedController = item;
        NewControllerName = string.Empty;
    }

    public void DeleteController()
    {
        if (SelectedController == null)
            return;
        Controllers.Remove(SelectedController);
        SelectedController = null;
    }

    public void Ok()
    {
        var names = Controllers.Select(c => c.Name?.Trim()).Where(n => !string.IsNullOrEmpty(n)).ToList();
        if (names.Count != names.Distinct(StringComparer.CurrentCultureIgnoreCase).Count())
        {
            MessageBoxManager.ShowError(Strings.ErrorDuplicateController);
            return;
        }

        Apply();
        Root.DataManager.Save();
        (View as System.Windows.Window)?.Close();
    }

    public void Cancel()
    {
        (View as System.Windows.Window)?.Close();
    }

    /// <summary>Writes the listed controllers into the library: new ones get an id, renamed ones their name, missing ones are removed with the games' support for them.</summary>
    internal void Apply()
    {
        var dataManager = Root.DataManager;
        var kept = Controllers.Where(c => !string.IsNullOrWhiteSpace(c.Name)).ToList();
        var keptIds = kept.Where(c => c.Id != null).Select(c => c.Id).ToHashSet();

        foreach (var removed in dataManager.GameControllers.Keys.Where(id => !keptIds.Contains(id)).ToList())
        {
            dataManager.GameControllers.TryRemove(removed, out _);
            foreach (var game in dataManager.Games.Values.OfType<Game>().Where(g => g.Controllers?.Any(c => c.ControllerId == removed) == true))
                game.UpdateControllerSupport(game.Controllers.Where(c => c.ControllerId != removed).ToList());
        }

        foreach (var item in kept)
        {
            if (item.Id == null || !dataManager.GameControllers.TryGetValue(item.Id, out var controller))
            {
                controller = new GameController { Id = item.Id ?? Guid.NewGuid().ToString(), Category = item.Category };
                item.Id = controller.Id;
                dataManager.GameControllers[controller.Id] = controller;
            }

            controller.Name = item.Name.Trim();
        }
    }

    public class ControllerItem : PropertyChangedBase
    {
        private string _name;

        public ControllerItem(string id, string name, string category)
        {
            Id = id;
            _name = name;
            Category = category;
        }

        public string Id { get; set; }

        public string Category { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public override string ToString() => Name;
    }
}
