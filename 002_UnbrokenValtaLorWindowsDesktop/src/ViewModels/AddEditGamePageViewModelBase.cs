using System.Windows;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// A page of the add/edit game dialog (<see cref="AddEditGameViewModel"/>): it loads its fields from the dialog's game
/// in OnFormLoad, checks them in ValidateValues and writes them back into the game in Save.
/// </summary>
public abstract class AddEditGamePageViewModelBase : ViewModelBase
{
	protected bool handlersAdded;
	private UIElement _focusElement;
	private readonly string _title;

	protected UIElement FocusElement
	{
		get
		{
			return _focusElement;
		}
		set
		{
			_focusElement = value;
		}
	}

	public bool IsPremium => global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy();

	public string Title => _title;

	protected AddEditGamePageViewModelBase(string title)
	{
		_title = title;
	}

	public override void AttachView(object view, object context = null)
	{
		base.AttachView(view, context);
		if (!handlersAdded)
		{
			handlersAdded = true;
			if (view is DependencyObject dependencyObject)
			{
				if (LogicalTreeHelper.FindLogicalNode(dependencyObject, "FocusElement") is UIElement focusElement)
				{
					FocusElement = focusElement;
				}
			}
			if (View is FrameworkElement element)
			{
				element.Loaded += OnViewLoaded;
			}
		}
	}

	public abstract void OnFormLoad(AddEditGameViewModel rootModel);

	public abstract void Save(Game game);

	public abstract bool ValidateValues();

	public virtual void OnPageEnter()
	{
	}

	public virtual void OnPageLeave()
	{
	}

	public virtual void OnPageLoaded()
	{
		Refresh();
		FocusElement?.Focus();
	}

	private void OnViewLoaded(object sender, RoutedEventArgs e)
	{
		OnPageLoaded();
	}
}
