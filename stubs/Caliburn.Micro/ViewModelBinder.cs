// Stand-in for Caliburn.Micro's ViewModelBinder (Caliburn.Micro is served by no registry here).
using System.Windows;

namespace Caliburn.Micro;

/// <summary>Binds a view to its view model.</summary>
public static class ViewModelBinder
{
	/// <summary>Makes the model the view's DataContext, wires the view's named elements to the model's like-named members, and tells a view-aware model its view.</summary>
	public static void Bind(object viewModel, DependencyObject view, object context)
	{
		if (view is FrameworkElement element)
		{
			element.DataContext = viewModel;
			ConventionBinder.Apply(viewModel, element);
		}
		if (viewModel is IViewAware viewAware)
			viewAware.AttachView(view, context);
	}
}
