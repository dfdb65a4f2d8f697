/*
 * Lets the user pick and order regions, which are stored as one comma-separated string in
 * Root.DataManager.Settings.RegionPriorities. The constructor splits that string into trimmed
 * names. LoadItems puts those names first as checked entries, followed by every other region from
 * the region list, unchecked. MoveUp and MoveDown shift the selected entry by one place, and Save
 * writes back only the checked entries, joined with commas in list order. Unlike the image and
 * video priorities page, this page reads and writes the setting directly rather than through
 * delegates.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsRegionPrioritiesViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// One row: IsChecked decides whether the region is written out on Save, and StringValue is
        /// the region name. No change notification is raised.
        /// </summary>
        public class PrioritiesListItem
        {
            private bool _isChecked;
            private string _stringValue;

            public bool IsChecked
            {
                get { return _isChecked; }
                set { _isChecked = value; }
            }

            public string StringValue
            {
                get { return _stringValue; }
                set { _stringValue = value; }
            }

            public PrioritiesListItem(bool isChecked, string value)
            {
                IsChecked = isChecked;
                StringValue = value;
            }
        }

        private BindableCollection<PrioritiesListItem> _items;
        private PrioritiesListItem _selectedItem;

        public BindableCollection<PrioritiesListItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }
        public string MoveDownLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelMoveSelectedDown; } }
        public string MoveUpLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelMoveSelectedUp; } }
        public string RegionPriorityMessage { get { return Unbroken.ValtaLor.Properties.Strings.LabelRegionPrioritiesMessage; } }
        public PrioritiesListItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public OptionsRegionPrioritiesViewModel()
            : base(Unbroken.ValtaLor.Properties.Strings.LabelRegionPriorities)
        {
            // Items must exist before LoadItems runs, since LoadItems clears it and adds to it
            // without a null check.
            Items = new BindableCollection<PrioritiesListItem>();
            // A blank setting gives an empty sequence, so all regions start unchecked. Otherwise
            // "a, b" becomes "a" and "b"; the Select runs lazily, when LoadItems enumerates it.
            var pref = (string.IsNullOrWhiteSpace(Root.DataManager.Settings.RegionPriorities))
                ? new string[0]
                : Root.DataManager.Settings.RegionPriorities.Split(',').Select(i => i.Trim());
            var regionTypes = Unbroken.ValtaLor.Windows.Data.Regions.GetList();
            LoadItems(pref, regionTypes);
        }

        public void MoveUp()
        {
            if (SelectedItem != null)
            {
                var index = Items.IndexOf(SelectedItem);
                if (index > 0)
                {
                    Items.Move(index, index - 1);
                }
            }
        }

        public void MoveDown()
        {
            // Returns early when nothing is selected. It then skips a selection that is not found
            // (-1) or that is already last.
            if (SelectedItem == null)
            {
                return;
            }
            var index = Items.IndexOf(SelectedItem);
            if (index >= 0)
            {
                if (index != Items.Count - 1)
                {
                    Items.Move(index, index + 1);
                }
            }
        }

        /// <summary>
        /// Stored priorities go first, checked, in stored order, with no check that they are known
        /// regions; a region listed twice appears twice. Every region not yet added then follows,
        /// unchecked, in the order Regions.GetList returns. Matching uses the default string
        /// HashSet, so it is exact and case-sensitive. Example: stored "b,x" with regions {a,b,c}
        /// gives b (checked), x (checked), a, c.
        /// </summary>
        private void LoadItems(IEnumerable<string> priorities, IEnumerable<string> allRegions)
        {
            Items.Clear();
            HashSet<string> selected = new HashSet<string>();
            if (priorities != null)
            {
                foreach (var i in priorities)
                {
                    Items.Add(new PrioritiesListItem(true, i));
                    selected.Add(i);
                }
            }
            foreach (string s in allRegions)
            {
                if (!selected.Contains(s))
                {
                    Items.Add(new PrioritiesListItem(false, s));
                }
            }
        }

        public override void Save()
        {
            List<string> list = new List<string>();
            foreach (var i in Items)
            {
                // The null-conditional test skips both null rows and unchecked rows in one
                // comparison.
                if (i?.IsChecked != true)
                    continue;
                list.Add(i.StringValue);
            }
            // With nothing checked this stores an empty string, which the constructor reads back
            // as no priorities.
            Root.DataManager.Settings.RegionPriorities = string.Join(",", list.ToArray());
        }
    }
}
