/*
 * Keeps the user's list of DOS game files and folders for an import wizard page and keeps the
 * wizard's Next button in step with whether that list is empty. File and folder browse commands
 * push chosen paths into the bound Locations collection through callbacks. The view's
 * "LocationList" ListView is found when the view is attached, and its selection drives whether
 * Remove is enabled and which entries RemoveSelected deletes. After every add, clear or remove,
 * both the page's NextButtonEnabled and the wizard's NextEnabled are recomputed from the item
 * count.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DosImportLocationSelectViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Stays null until AttachView finds the named ListView, so until then Focus calls are
        /// skipped and RemoveEnabled reports false.
        /// </summary>
        private ListView? _locationList;

        private readonly BindableCollection<string> _locations;

        public string AddFilesLabel => Strings.LabelAddFiles;

        public string AddFolderLabel => Strings.LabelAddFolder;

        public string ClearAllLabel => Strings.LabelClearAll;

        public BindableCollection<string> Locations => _locations;

        public string PageContent => Strings.MessageSelectDosGames;

        /// <summary>
        /// If the list is null, the lifted comparison null &gt; 0 evaluates to false.
        /// </summary>
        public bool RemoveEnabled => _locationList?.SelectedItems.Count > 0;

        public string RemoveLabel => Strings.LabelRemove;

        public DosImportLocationSelectViewModel()
        {
            _locations = new BindableCollection<string>();
            Title = Strings.LabelSelectTheFilesToImport;
            NextButtonEnabled = false;
        }

        public void AddFiles()
        {
            // OnFilesSelected is the callback that fills Locations, and the Next state below is
            // read from the count once Execute returns.
            new BrowseFilesCommand(OnFilesSelected, Strings.LabelAllFilesBrowseFilter, null).Execute((object?)null!);

            _locationList?.Focus();
            NextButtonEnabled = Locations.Count > 0;

            if (WizardViewModel != null)
            {
                WizardViewModel.NextEnabled = Locations.Count > 0;
            }
        }

        public void AddFolder()
        {
            new BrowseFolderCommand(OnFolderSelected, null).Execute((object?)null!);

            _locationList?.Focus();
            NextButtonEnabled = Locations.Count > 0;

            if (WizardViewModel != null)
            {
                WizardViewModel.NextEnabled = Locations.Count > 0;
            }
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // Only the first attached view is wired, so a later AttachView call does not subscribe
            // OnSelectionChanged a second time.
            if (_locationList != null)
                return;

            if (view is not DependencyObject dependencyObject)
                return;

            if (LogicalTreeHelper.FindLogicalNode(dependencyObject, "LocationList") is not ListView listView)
                return;

            _locationList = listView;
            _locationList.SelectionChanged += OnSelectionChanged;
        }

        public void ClearAll()
        {
            Locations.Clear();

            NextButtonEnabled = false;
            if (WizardViewModel != null)
            {
                WizardViewModel.NextEnabled = false;
            }
        }

        public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public void RemoveSelected()
        {
            if (_locationList?.SelectedItems == null)
                return;

            // Each removal is expected to drop the item from the ListView's selection, so
            // SelectedItem moves to the next selected entry until none are left.
            while (_locationList.SelectedItem != null)
            {
                Locations.Remove(_locationList.SelectedItem as string);
            }

            NextButtonEnabled = Locations.Count > 0;
            if (WizardViewModel != null)
            {
                WizardViewModel.NextEnabled = Locations.Count > 0;
            }
        }

        public override bool Validate()
        {
            return true;
        }

        void OnFilesSelected(IEnumerable<string> param)
        {
            // Paths are appended as given, and duplicates are not filtered out.
            Locations.AddRange(param);
        }

        void OnFolderSelected(string folder)
        {
            Locations.Add(folder);
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemoveEnabled is computed, so the binding only re-reads it when this notification is
            // raised.
            NotifyOfPropertyChange(() => RemoveEnabled);
        }
    }
}
