using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The page of a ROM import where the folders and files to import are listed.</summary>
    public class RomImportLocationSelectViewModel : WizardPageViewModelBase
    {
        public BindableCollection<string> Locations { get; } = new BindableCollection<string>();

        public string SelectedLocation { get; set; }

        public string AddFolderLabel => Strings.LabelAddFolder;

        public RomImportLocationSelectViewModel()
        {
            Title = Strings.LabelWhereAreYourRomFilesLocated;
        }

        public void AddFolder()
        {
            new BrowseFolderCommand(AddLocation, null).Execute(null);
        }

        public void AddLocation(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || (!Directory.Exists(path) && !File.Exists(path)))
                return;

            if (!Locations.Any(l => string.Equals(l, path, System.StringComparison.OrdinalIgnoreCase)))
                Locations.Add(path);
            NextButtonEnabled = Locations.Count > 0;
        }

        public void RemoveSelected()
        {
            if (SelectedLocation != null)
                Locations.Remove(SelectedLocation);
            NextButtonEnabled = Locations.Count > 0;
        }

        public override void OnActivated()
        {
            NextButtonEnabled = Locations.Count > 0;
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => Locations.Count > 0;
    }
}
