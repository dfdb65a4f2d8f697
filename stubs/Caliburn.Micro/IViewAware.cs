// Stand-in for Caliburn.Micro's IViewAware and ViewAttachedEventArgs (Caliburn.Micro is served by no registry here).
using System;

namespace Caliburn.Micro;

/// <summary>A view model that is told which view shows it.</summary>
public interface IViewAware
{
	/// <summary>Called by <see cref="ViewModelBinder.Bind"/> with the view bound to this model.</summary>
	void AttachView(object view, object context = null);
}

/// <summary>The arguments of a view model's ViewAttached event (the program's ViewModelBase raises it; nothing reads them).</summary>
public class ViewAttachedEventArgs : EventArgs
{
}
