// Stand-in for Caliburn.Micro's WindowManager (Caliburn.Micro is served by no registry here).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro;

/// <summary>Shows a view model's view in a window (the view itself when it is a window), its DataContext set to the model.</summary>
public class WindowManager
{
	private static readonly DependencyProperty IsDialogProperty = DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(WindowManager), new PropertyMetadata(false));

	/// <summary>Shows the model's view as a modal window over the active one and returns its DialogResult.</summary>
	public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
	{
		bool? result = null;
		Execute.OnUIThread(() =>
		{
			var window = CreateWindow(rootModel, true, context, settings);
			window.SetValue(IsDialogProperty, true);
			result = window.ShowDialog();
		});
		return result;
	}

	/// <summary>Shows the model's view in a window and returns at once.</summary>
	public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
	{
		Execute.OnUIThread(() => CreateWindow(rootModel, false, context, settings).Show());
	}

	internal static bool IsDialog(Window window) => (bool)window.GetValue(IsDialogProperty);

	protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
	{
		var view = ViewLocator.LocateForModel(rootModel, null, context);
		ViewModelBinder.Bind(rootModel, view, context);

		// A view that is a window (MainView, OptionsView ...) is shown itself, keeping the place its markup asks for; any other view gets a window around it.
		var window = view as Window;
		var wrapped = window == null;
		if (wrapped)
		{
			window = new Window
			{
				Content = view,
				SizeToContent = SizeToContent.WidthAndHeight,
				DataContext = rootModel,
			};
			if (rootModel is Screen)
				window.SetBinding(Window.TitleProperty, new Binding(nameof(Screen.DisplayName)) { Mode = BindingMode.OneWay });
		}

		if (isDialog && window.Owner == null)
		{
			var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
			if (owner != null)
				window.Owner = owner;
			if (wrapped)
				window.WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
		}

		if (settings != null)
		{
			foreach (var pair in settings)
				window.GetType().GetProperty(pair.Key)?.SetValue(window, pair.Value, null);
		}
		return window;
	}
}
