// Stand-in for Caliburn.Micro's Screen (Caliburn.Micro is served by no registry here).
using System;
using System.Windows;

namespace Caliburn.Micro;

/// <summary>A view model shown in a window: keeps its view and can close that window with a result.</summary>
public class Screen : PropertyChangedBase, IViewAware
{
	private string m_DisplayName;
	private object m_View;

	public Screen()
	{
		m_DisplayName = GetType().FullName;
	}

	/// <summary>The name shown for this screen, e.g. as its window's title.</summary>
	public virtual string DisplayName
	{
		get => m_DisplayName;
		set
		{
			m_DisplayName = value;
			NotifyOfPropertyChange(nameof(DisplayName));
		}
	}

	public virtual void AttachView(object view, object context = null)
	{
		m_View = view;
	}

	/// <summary>Closes the window that shows this screen; a shown dialog gets the result as its DialogResult.</summary>
	public virtual void TryClose(bool? dialogResult)
	{
		Execute.OnUIThread(() =>
		{
			var window = m_View as Window ?? (m_View is DependencyObject element ? Window.GetWindow(element) : null);
			if (window == null)
				return;
			if (dialogResult.HasValue && WindowManager.IsDialog(window))
				window.DialogResult = dialogResult;
			else
				window.Close();
		});
	}
}
