// Stand-in for System.Windows.Interactivity's event triggers and their actions (Blend SDK, served by no registry here): what the program's RoutedEventTrigger derives from and calls.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Interactivity;

/// <summary>Something a trigger runs.</summary>
public abstract class TriggerAction : DependencyObject, IAttachedObject
{
	public DependencyObject AssociatedObject { get; private set; }

	public void Attach(DependencyObject dependencyObject) => AssociatedObject = dependencyObject;

	/// <summary>Runs the action; <paramref name="parameter"/> is what fired the trigger (e.g. the event arguments).</summary>
	protected internal abstract void Invoke(object parameter);
}

/// <summary>The actions of a trigger; they are attached to the trigger's element.</summary>
public class TriggerActionCollection : Collection<TriggerAction>
{
	internal DependencyObject AssociatedObject { get; set; }

	protected override void InsertItem(int index, TriggerAction item)
	{
		base.InsertItem(index, item);
		if (AssociatedObject != null)
			item.Attach(AssociatedObject);
	}
}

/// <summary>Runs its actions when it fires.</summary>
[ContentProperty("Actions")]
public abstract class TriggerBase : DependencyObject, IAttachedObject
{
	public DependencyObject AssociatedObject { get; private set; }

	public TriggerActionCollection Actions { get; } = new TriggerActionCollection();

	public void Attach(DependencyObject dependencyObject)
	{
		AssociatedObject = dependencyObject;
		Actions.AssociatedObject = dependencyObject;
		foreach (var action in Actions)
			action.Attach(dependencyObject);
		OnAttached();
	}

	protected virtual void OnAttached()
	{
	}

	/// <summary>Runs every action with the parameter.</summary>
	protected void InvokeActions(object parameter)
	{
		foreach (var action in Actions)
			action.Invoke(parameter);
	}
}

/// <summary>A trigger that fires on an event of its element, named by <see cref="GetEventName"/>.</summary>
public abstract class EventTriggerBase : TriggerBase
{
	/// <summary>The name of the element's event the trigger listens to.</summary>
	protected abstract string GetEventName();

	/// <summary>Fires the trigger: runs its actions with the event's arguments.</summary>
	protected virtual void OnEvent(EventArgs eventArgs)
	{
		InvokeActions(eventArgs);
	}
}

/// <summary>An event trigger for elements of type <typeparamref name="T"/>.</summary>
public abstract class EventTriggerBase<T> : EventTriggerBase where T : class
{
	protected new T AssociatedObject => base.AssociatedObject as T;
}
