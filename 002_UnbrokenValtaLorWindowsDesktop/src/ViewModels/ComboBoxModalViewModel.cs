/*
 * Backs a modal dialog that shows a title, a message and a combo box of key/display-text pairs.
 * The caller reads SelectedItem after Ok or Cancel has set the window's DialogResult.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using Caliburn.Micro;

    public class ComboBoxModalViewModel : ViewModelBase
    {
        private readonly string _content;

        private readonly BindableCollection<KeyValuePair<object, string>> _items;

        private object _selectedItem;

        private readonly string _title;

        public string CancelLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelCancel;
            }
        }

        public string ContentString
        {
            get
            {
                return _content;
            }
        }

        public BindableCollection<KeyValuePair<object, string>> Items
        {
            get
            {
                return _items;
            }
        }

        public string OkLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelOk;
            }
        }

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
            }
        }

        public string WindowTitle
        {
            get
            {
                return _title;
            }
        }

        public ComboBoxModalViewModel(string title, string content, params KeyValuePair<object, string>[] items)
        {
            _title = title;
            _content = content;
            _items = new BindableCollection<KeyValuePair<object, string>>(items);
            // Preselects the first pair. With no items, FirstOrDefault yields a default pair whose
            // key and value are null, and that pair is boxed, so SelectedItem is still not null.
            SelectedItem = Items.FirstOrDefault();
        }

        public void Cancel()
        {
            // Does nothing unless the view is a Window; setting DialogResult on a window shown
            // with ShowDialog closes it and returns false to the caller.
            if (!(View is Window window))
                return;
            window.DialogResult = false;
        }

        public void Ok()
        {
            if (View is not Window window)
                return;
            // Returns true to the caller, which signals that SelectedItem was confirmed.
            window.DialogResult = true;
        }
    }
}
