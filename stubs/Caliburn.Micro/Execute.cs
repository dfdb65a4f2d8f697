// Stand-in for Caliburn.Micro's Execute (Caliburn.Micro is served by no registry here).
using System;
using System.Windows;

namespace Caliburn.Micro;

/// <summary>Runs work on the UI thread.</summary>
public static class Execute
{
	/// <summary>Runs the action on the application's UI thread, waiting for it; runs it in place when there is no application or the caller is on that thread.</summary>
	public static void OnUIThread(Action action)
	{
		var dispatcher = Application.Current?.Dispatcher;
		if (dispatcher == null || dispatcher.CheckAccess())
			action();
		else
			dispatcher.Invoke(action);
	}
}
