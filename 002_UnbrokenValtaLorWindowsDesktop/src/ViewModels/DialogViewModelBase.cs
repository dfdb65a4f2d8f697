using System;
using System.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// A base class for the OK/Cancel dialogs: the button labels, the window that shows the dialog, Cancel, and
/// closing the window with a dialog result.
/// </summary>
public abstract class DialogViewModelBase : ViewModelBase
{
	public string OkLabel => Strings.LabelOk;

	public string CancelLabel => Strings.LabelCancel;

	/// <summary>The window that shows the dialog (owner of its message boxes).</summary>
	public Window Window { get; private set; }

	/// <summary>The Cancel button: closes the dialog with false.</summary>
	public void Cancel()
	{
		Close(false);
	}

	public override void AttachView(object view, object context = null)
	{
		base.AttachView(view, context);
		Window = view as Window ?? (view is DependencyObject d ? Window.GetWindow(d) : null);
	}

	/// <summary>Closes the window with the given dialog result (a window not shown as a dialog is just closed).</summary>
	protected void Close(bool result)
	{
		if (Window == null)
		{
			return;
		}

		try
		{
			Window.DialogResult = result;
		}
		catch (InvalidOperationException)
		{
			Window.Close();
		}
	}
}
