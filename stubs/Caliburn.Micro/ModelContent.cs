// Part of the Caliburn.Micro stand-in (Caliburn.Micro is served by no registry here): a ContentControl whose content is a view model shows that model's view.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Caliburn.Micro;

internal static class ModelContent
{
	/// <summary>Set (by binding) on the host made for a view model: the host shows the model's view, bound to it.</summary>
	private static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(ModelContent), new PropertyMetadata(null, OnModelChanged));

	private static readonly DataTemplate s_ViewTemplate = CreateViewTemplate();

	private static readonly DataTemplateSelector s_Selector = new ViewSelector();

	/// <summary>
	/// Lets the control show a view model (not an element) put in its content, by binding or in code, as the view <see cref="ViewLocator"/> finds for it;
	/// a new view is made whenever the content becomes another model. A control with its own template for its content is left alone.
	/// </summary>
	public static void ShowViews(ContentControl control)
	{
		if (control.ContentTemplate != null || control.ContentTemplateSelector != null)
			return;
		control.ContentTemplateSelector = s_Selector;
	}

	/// <summary>Lets an items control show each item that is a view model as the model's view (Caliburn.Micro's default item template), unless it has its own template or display path.</summary>
	public static void ShowItemViews(ItemsControl control)
	{
		if (control.ItemTemplate != null || control.ItemTemplateSelector != null || !string.IsNullOrEmpty(control.DisplayMemberPath))
			return;
		control.ItemTemplateSelector = s_Selector;
	}

	private static DataTemplate CreateViewTemplate()
	{
		// The template's root gets the content as its DataContext; the binding hands it on to ModelProperty.
		var host = new FrameworkElementFactory(typeof(ContentControl));
		host.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
		host.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
		host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
		host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
		host.SetValue(Control.IsTabStopProperty, false);
		host.SetBinding(ModelProperty, new Binding());
		var template = new DataTemplate { VisualTree = host };
		template.Seal();
		return template;
	}

	private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var host = (ContentControl)d;
		var model = e.NewValue;
		if (!IsModel(model))
		{
			host.Content = null;
			return;
		}
		var view = ViewLocator.LocateForModel(model, host, null);
		ViewModelBinder.Bind(model, view, null);
		host.Content = view;
	}

	/// <summary>A view model: an object, not an element, text or plain value, for whose type a view type is found.</summary>
	private static bool IsModel(object item)
	{
		return item != null && item is not UIElement && item is not string && !item.GetType().IsValueType && ViewLocator.LocateTypeForModelType(item.GetType()) != null;
	}

	private sealed class ViewSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container) => IsModel(item) ? s_ViewTemplate : null;
	}
}
