using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>The views of a dialog's pages: each page's view is located (and bound) the first time it is shown, then kept.</summary>
public class PageViews
{
	private readonly Dictionary<object, UIElement> _views = new();

	public UIElement Get(object page)
	{
		if (!_views.TryGetValue(page, out var view))
		{
			view = ViewLocator.LocateForModel(page, null, null);
			if (view is System.Windows.Controls.ContentControl)
			{
				ViewModelBinder.Bind(page, view, null);
			}

			_views[page] = view;
		}

		return view;
	}
}
