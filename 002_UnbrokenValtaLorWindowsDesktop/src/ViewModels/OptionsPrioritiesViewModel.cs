/*
 * Lets the user pick and order a list of image or video types, producing a comma-separated
 * priority string. The caller supplies the current priorities and two delegates: one receives the
 * joined string on Save, the other returns defaults for RevertToDefaults. LoadItems puts the
 * prioritized entries first, checked, followed by the remaining known types, unchecked. MoveUp and
 * MoveDown reorder the selected entry, and Save keeps only checked entries in their current order.
 * Whether the controls are enabled and whether a premium message is shown both come from the same
 * external call.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsPrioritiesViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// One row of the list. IsChecked decides whether the type is included in the string built
        /// by Save, and StringValue is the text written out. Neither property raises change
        /// notification.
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

        /// <summary>
        /// Every known image or video type, sorted by its string form. It is fixed at construction
        /// and fills the unchecked tail of the list on each load.
        /// </summary>
        private readonly string[] _availableTypes;
        /// <summary>
        /// Receives the comma-joined checked values on Save. When it is null, Save builds the
        /// string but passes it nowhere.
        /// </summary>
        private readonly Action<string> _saveAction;
        /// <summary>
        /// Supplies the defaults for RevertToDefaults. A null delegate or a null result reloads the
        /// list with every known type unchecked.
        /// </summary>
        private readonly Func<string[]> _revertFunc;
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
        /// <summary>
        /// ControlsEnabled and PremiumMessageVisibility read the same call, so the premium message
        /// is Visible exactly when the controls are disabled and Collapsed when they are enabled.
        /// </summary>
        public bool ControlsEnabled { get { return global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy(); } }
        public string MoveDownLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelMoveSelectedDown; } }
        public string MoveUpLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelMoveSelectedUp; } }
        public string RevertToDefaultsLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelRevertToDefault; } }
        public PrioritiesListItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public string PremiumMessageLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelPremiumMessage; } }

        public string PremiumLinkLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelPremiumLink; } }

        public Visibility PremiumMessageVisibility
        {
            get
            {
                return global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy()
                    ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// isImageType chooses between the image and video type lists. Because priorities is a
        /// params array, it can be passed as separate strings or as one array.
        /// </summary>
        public OptionsPrioritiesViewModel(string title, bool isImageType, Action<string> saveAction, Func<string[]> revertFunc, params string[] priorities)
            : base(title)
        {
            this._saveAction = saveAction;
            this._revertFunc = revertFunc;
            this._items = new BindableCollection<PrioritiesListItem>();
            this._availableTypes = isImageType ? ImageTypes.GetList().OrderBy(i => i.ToString()).ToArray() : VideoTypes.GetList().OrderBy(i => i.ToString()).ToArray();
            this.LoadItems(priorities);
        }

        /// <summary>
        /// Rebuilds the list in two passes. First, each non-blank priority is added checked, in the
        /// given order, even if it is not a known type; a repeated priority appears twice. Second,
        /// each known type not already added follows, unchecked, in sorted order. Example:
        /// priorities {"b", " ", "x"} with known types {"a","b","c"} gives b (checked), x
        /// (checked), a, c.
        /// </summary>
        private void LoadItems(string[] priorities)
        {
            Items.Clear();
            HashSet<string> selected = new HashSet<string>();
            if (priorities != null)
            {
                foreach (string i in priorities)
                {
                    if (!string.IsNullOrWhiteSpace(i))
                    {
                        Items.Add(new PrioritiesListItem(true, i));
                        selected.Add(i);
                    }
                }
            }
            foreach (string s in _availableTypes)
            {
                if (!selected.Contains(s))
                {
                    Items.Add(new PrioritiesListItem(false, s));
                }
            }
        }

        public void RevertToDefaults()
        {
            string[] val = _revertFunc?.Invoke();
            LoadItems(val);
        }

        public void MoveUp()
        {
            if (SelectedItem != null)
            {
                // IndexOf returns -1 when the selection is no longer in Items, and the index > 0
                // test rejects that as well as the top row. SelectedItem itself is not changed by
                // Move, so repeated calls keep moving the same entry up.
                var index = Items.IndexOf(SelectedItem);
                if (index > 0)
                {
                    Items.Move(index, index - 1);
                }
            }
        }

        public void MoveDown()
        {
            if (SelectedItem != null)
            {
                var index = Items.IndexOf(SelectedItem);
                // Skips a selection that is not found (-1) and one that is already the last row.
                if (index >= 0)
                {
                    if (index != Items.Count - 1)
                    {
                        Items.Move(index, index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the checked values in their on-screen order, so rows b (checked), a, c (checked)
        /// give "b,c". Unchecked rows are skipped wherever they sit, and with nothing checked the
        /// result is an empty string.
        /// </summary>
        public override void Save()
        {
            List<string> list = new List<string>();
            foreach (var i in Items)
            {
                if (i == null) continue;
                if (!i.IsChecked)
                    continue;
                list.Add(i.StringValue);
            }
            _saveAction?.Invoke(string.Join(",", list.ToArray()));
        }
    }
}
