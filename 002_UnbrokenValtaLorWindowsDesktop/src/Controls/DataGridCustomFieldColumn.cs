/*
 * Shows each row's custom field in a DataGrid as a multi-select combo box. The editing element
 * builds a MultiComboBoxViewModel from the row's Value and PossibleValues, then resolves and binds
 * its view through Caliburn.Micro. Changes from the combo box are written straight back to the
 * row. The display element is the same view with focus and hit testing turned off, so it only
 * shows the value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using AddEditGameCustomFieldsPageViewModel = Unbroken.ValtaLor.Windows.Desktop.ViewModels.AddEditGameCustomFieldsPageViewModel;

namespace Unbroken.ValtaLor.Windows.Desktop.Controls;

public class DataGridCustomFieldColumn : DataGridColumn
{
    protected override FrameworkElement? GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        if (dataItem is AddEditGameCustomFieldsPageViewModel.CustomFieldData data)
        {
            // Reads Value as a semicolon-separated list with entries trimmed and blanks dropped,
            // so " a; ;b " gives {a, b}. The predicate then checks each possible value against
            // this set.
            var selected = (data.Value ?? string.Empty).Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToHashSet();
            var vm = new MultiComboBoxViewModel(data.Value ?? string.Empty, data.PossibleValues?.ToArray() ?? Array.Empty<string>(), value => selected.Contains(value), true);
            // Each text change is copied to the row at once.
            vm.TextChanged += newValue =>
            {
                data.Value = newValue;
            };

            var view = (UIElement)Caliburn.Micro.ViewLocator.LocateForModel(vm, null, null);

            Caliburn.Micro.ViewModelBinder.Bind(vm, view, null);

            return view as FrameworkElement;
        }

        // Any other row type gets an empty TextBlock.
        return new TextBlock();
    }

    protected override FrameworkElement? GenerateElement(DataGridCell cell, object dataItem)
    {
        var el = GenerateEditingElement(cell, dataItem);
        if (el == null)
            return null;
        
        // Turning off focus and hit testing leaves the display copy unable to take input.
        el.Focusable = false;
        el.IsHitTestVisible = false;
        return el;
    }
}
