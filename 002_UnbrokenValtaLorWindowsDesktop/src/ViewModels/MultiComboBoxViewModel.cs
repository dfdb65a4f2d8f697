namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;

/// <summary>
/// A text of values separated by semicolons, edited by typing or by checking values in a drop-down list; every change
/// of the text is reported through <see cref="TextChanged"/>.
/// </summary>
public class MultiComboBoxViewModel : ViewModelBase
{
    private const char Separator = ';';
    private readonly bool _allowNewValues;
    private string _text;
    private bool _updating;

    public MultiComboBoxViewModel(string text, string[] possibleValues, Func<string, bool> isSelected, bool allowNewValues)
    {
        _text = text ?? string.Empty;
        _allowNewValues = allowNewValues;
        Items = new BindableCollection<Item>(possibleValues.Distinct(StringComparer.CurrentCultureIgnoreCase).Select(v => new Item(this, v, isSelected(v))));
    }

    public event Action<string> TextChanged;

    public BindableCollection<Item> Items { get; }

    public bool IsReadOnly => !_allowNewValues;

    public string Text
    {
        get => _text;
        set
        {
            if (_text == value)
                return;
            _text = value ?? string.Empty;
            NotifyOfPropertyChange(() => Text);

            var values = SplitValues(_text);
            _updating = true;
            foreach (var item in Items)
                item.IsSelected = values.Contains(item.Value, StringComparer.CurrentCultureIgnoreCase);
            _updating = false;

            TextChanged?.Invoke(_text);
        }
    }

    private static List<string> SplitValues(string text) =>
        text.Split(Separator).Select(v => v.Trim()).Where(v => v.Length > 0).ToList();

    private void OnItemChecked(Item item)
    {
        if (_updating)
            return;

        var values = SplitValues(_text);
        values.RemoveAll(v => string.Equals(v, item.Value, StringComparison.CurrentCultureIgnoreCase));
        if (item.IsSelected)
            values.Add(item.Value);
        Text = string.Join(Separator + " ", values);
    }

    public class Item : PropertyChangedBase
    {
        private readonly MultiComboBoxViewModel _owner;
        private bool _isSelected;

        public Item(MultiComboBoxViewModel owner, string value, bool isSelected)
        {
            _owner = owner;
            Value = value;
            _isSelected = isSelected;
        }

        public string Value { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
                _owner.OnItemChecked(this);
            }
        }
    }
}
