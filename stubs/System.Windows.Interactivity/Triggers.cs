// Stand-in for System.Windows.Interactivity's event triggers (Blend SDK, served by no registry here): the base class that the program's RoutedEventTrigger derives from and calls.
// No view attaches a trigger, so nothing here attaches one to an element or gives it actions.
namespace System.Windows.Interactivity;

/// <summary>A trigger that fires on an event, named by <see cref="GetEventName"/>, of the element of type <typeparamref name="T"/> it is attached to.</summary>
public abstract class EventTriggerBase<T> : DependencyObject where T : class
{
	/// <summary>The element the trigger is attached to (none, as nothing attaches one).</summary>
	protected T AssociatedObject { get; }

	/// <summary>Called when the trigger is attached to its element.</summary>
	protected virtual void OnAttached()
	{
	}

	/// <summary>The name of the element's event the trigger listens to.</summary>
	protected abstract string GetEventName();

	/// <summary>Fires the trigger, which runs its actions (it has none, as nothing gives it any).</summary>
	protected virtual void OnEvent(EventArgs eventArgs)
	{
	}
}
