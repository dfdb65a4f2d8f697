// Stand-in for Caliburn.Micro's IViewAware and ViewAttachedEventArgs (Caliburn.Micro is served by no registry here).
using System;

namespace Caliburn.Micro;

/// <summary>A view model that is told which view shows it.</summary>
public interface IViewAware
{
	/// <summary>Called by <see cref="ViewModelBinder.Bind"/> with the view bound to this model.</summary>
	void AttachView(object view, object context = null);

	/// <summary>The view last attached for the context, or null.</summary>
	object GetView(object context = null);

	event EventHandler<ViewAttachedEventArgs> ViewAttached;
}

/// <summary>Tells which view was attached.</summary>
public class ViewAttachedEventArgs : EventArgs
{
	public object View { get; set; }
}
