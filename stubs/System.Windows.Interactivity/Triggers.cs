// Stand-in for System.Windows.Interactivity's triggers, actions and Interaction.Triggers (Blend SDK, served by no registry here).
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity;

/// <summary>Something a trigger runs.</summary>
public abstract class TriggerAction : DependencyObject, IAttachedObject
{
	public DependencyObject AssociatedObject { get; private set; }

	public void Attach(DependencyObject dependencyObject) => AssociatedObject = dependencyObject;

	public void Detach() => AssociatedObject = null;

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

	public void Detach()
	{
		foreach (var action in Actions)
			action.Detach();
		Actions.AssociatedObject = null;
		AssociatedObject = null;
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

	/// <summary>Listens to the element's event named by <see cref="GetEventName"/>.</summary>
	protected override void OnAttached()
	{
		var eventInfo = AssociatedObject.GetType().GetEvent(GetEventName(), BindingFlags.Public | BindingFlags.Instance)
			?? throw new ArgumentException("The element has no event " + GetEventName() + ".");
		var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(EventTriggerBase).GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance));
		eventInfo.AddEventHandler(AssociatedObject, handler);
	}

	private void OnSourceEvent(object sender, EventArgs eventArgs) => OnEvent(eventArgs);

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

/// <summary>The triggers of an element; each is attached to it when added.</summary>
public class TriggerCollection : Collection<TriggerBase>
{
	internal TriggerCollection(DependencyObject owner)
	{
		Owner = owner;
	}

	internal DependencyObject Owner { get; }

	protected override void InsertItem(int index, TriggerBase item)
	{
		base.InsertItem(index, item);
		item.Attach(Owner);
	}

	protected override void RemoveItem(int index)
	{
		this[index].Detach();
		base.RemoveItem(index);
	}
}

/// <summary>Holds the <c>Interaction.Triggers</c> attached property.</summary>
public static class Interaction
{
	private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

	/// <summary>The element's triggers, made on first use.</summary>
	public static TriggerCollection GetTriggers(DependencyObject obj)
	{
		if (obj.GetValue(TriggersProperty) is not TriggerCollection triggers)
		{
			triggers = new TriggerCollection(obj);
			obj.SetValue(TriggersProperty, triggers);
		}
		return triggers;
	}
}
