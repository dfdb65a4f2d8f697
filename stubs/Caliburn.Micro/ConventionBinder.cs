// Part of the Caliburn.Micro stand-in (Caliburn.Micro is served by no registry here): binds a view's named elements to the model's members of the same name.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro;

internal static class ConventionBinder
{
	/// <summary>
	/// For every named element of the view: a button without a command, named like a parameterless method of the model, calls it when clicked
	/// (enabled by a Can{Name} property when there is one); an element named like a property shows it through its main property,
	/// unless that property is already set or bound in the markup; an items control so bound shows its items that are view models as their views.
	/// A content control (named or not) that gets a view model shows the model's view.
	/// </summary>
	public static void Apply(object viewModel, FrameworkElement view)
	{
		if (viewModel == null)
			return;
		var type = viewModel.GetType();
		foreach (var element in Elements(view))
		{
			if (element is ContentControl contentControl)
				ModelContent.ShowViews(contentControl);
			var name = element.Name;
			if (string.IsNullOrEmpty(name))
				continue;
			var method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method != null && element is ButtonBase button)
			{
				// A button with its own command already does its job.
				if (button.ReadLocalValue(ButtonBase.CommandProperty) != DependencyProperty.UnsetValue)
					continue;
				button.Click += (sender, e) => method.Invoke(viewModel, null);
				if (type.GetProperty("Can" + name) != null)
					BindIfUnset(button, UIElement.IsEnabledProperty, "Can" + name, BindingMode.OneWay);
				continue;
			}

			var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (property == null)
				continue;
			var mode = property.CanWrite && property.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay;
			switch (element)
			{
				case TextBox textBox:
					BindIfUnset(textBox, TextBox.TextProperty, name, mode);
					break;
				case TextBlock textBlock:
					BindIfUnset(textBlock, TextBlock.TextProperty, name, BindingMode.OneWay);
					break;
				case ToggleButton toggle:
					BindIfUnset(toggle, ToggleButton.IsCheckedProperty, name, mode);
					break;
				case Selector selector:
					if (BindIfUnset(selector, ItemsControl.ItemsSourceProperty, name, BindingMode.OneWay))
						ModelContent.ShowItemViews(selector);
					var selected = "Selected" + Singular(name);
					if (type.GetProperty(selected) != null)
						BindIfUnset(selector, Selector.SelectedItemProperty, selected, BindingMode.TwoWay);
					break;
				case ItemsControl items:
					if (BindIfUnset(items, ItemsControl.ItemsSourceProperty, name, BindingMode.OneWay))
						ModelContent.ShowItemViews(items);
					break;
				case RangeBase range:
					BindIfUnset(range, RangeBase.ValueProperty, name, mode);
					break;
				case Image image:
					BindIfUnset(image, Image.SourceProperty, name, BindingMode.OneWay);
					break;
				case ContentControl content:
					BindIfUnset(content, ContentControl.ContentProperty, name, BindingMode.OneWay);
					break;
			}
		}
	}

	private static bool BindIfUnset(FrameworkElement element, DependencyProperty property, string path, BindingMode mode)
	{
		if (element.ReadLocalValue(property) != DependencyProperty.UnsetValue || BindingOperations.IsDataBound(element, property))
			return false;
		element.SetBinding(property, new Binding(path) { Mode = mode });
		return true;
	}

	private static string Singular(string name)
	{
		if (name.EndsWith("ies", StringComparison.Ordinal))
			return name.Substring(0, name.Length - 3) + "y";
		if (name.EndsWith("s", StringComparison.Ordinal))
			return name.Substring(0, name.Length - 1);
		return name;
	}

	private static System.Collections.Generic.IEnumerable<FrameworkElement> Elements(DependencyObject root)
	{
		foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<FrameworkElement>())
		{
			yield return child;
			// A child view bound to another model keeps its own names.
			if (child.ReadLocalValue(FrameworkElement.DataContextProperty) != DependencyProperty.UnsetValue)
				continue;
			foreach (var element in Elements(child))
				yield return element;
		}
	}
}
