/*
 * Base class for the pages of an add/edit emulator form. Each page has a fixed title and a premium
 * notice, which is visible only while IsPremium is false. AttachView wires up the page once: it
 * looks up a logical child named "FocusElement" and subscribes to the view's Loaded event. Loaded
 * then calls OnPageLoaded, which refreshes the page and focuses that element. Subclasses supply
 * OnFormLoad, Save and ValidateValues.
 */
using System.Windows;
using System.Windows.Input;
using ValtaLor.Identifiers;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public abstract class AddEditEmulatorPageViewModelBase : ViewModelBase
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

	public bool IsPremium => BroadcasterObserverID.AssetTransformerProxy();

	/// <summary>
	/// Each read of this property builds a new command object.
	/// </summary>
	public ICommand PremiumNotificationLinkOpenCommand => new ActionCommand(() =>
	{
		Root.OpenWebLink("https://www.premium-site.example/premium");
	});

	public string PremiumNotificationLink => Strings.LabelPremiumLink;

	public string PremiumNotificationMessage => Strings.MessagePremiumShort;

	public Visibility PremiumNotificationVisibility => IsPremium ? Visibility.Collapsed : Visibility.Visible;

	public string Title => _title;

	protected AddEditEmulatorPageViewModelBase(string title)
	{
		_title = title;
	}

	public override void AttachView(object view, object context = null)
	{
		base.AttachView(view, context);
		// The lookup and the Loaded subscription happen on the first attach only, so reattaching
		// never adds a second handler.
		if (!handlersAdded)
		{
			handlersAdded = true;
			if (view is DependencyObject dependencyObject)
			{
				// If no element has that name, or it is not a UIElement, FocusElement stays null
				// and OnPageLoaded skips focusing.
				if (LogicalTreeHelper.FindLogicalNode(dependencyObject, "FocusElement") is UIElement focusElement)
				{
					FocusElement = focusElement;
				}
			}
			((FrameworkElement)View).Loaded += OnViewLoaded;
		}
	}

	public abstract void OnFormLoad(AddEditEmulatorViewModel rootModel);

	public abstract void Save(Emulator emulator);

	public abstract bool ValidateValues();

	public virtual void OnPageEnter()
	{
	}

	public virtual void OnPageLeave()
	{
	}

	public virtual void OnPageLoaded()
	{
		// Refresh runs first, so focus goes to the element after its bound values are updated.
		Refresh();
		UIElement focusElement = FocusElement;
		if (focusElement != null)
		{
			focusElement.Focus();
		}
	}

	private void OnViewLoaded(object sender, RoutedEventArgs e)
	{
		OnPageLoaded();
	}
}
