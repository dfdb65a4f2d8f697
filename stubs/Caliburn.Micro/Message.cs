// Part of the Caliburn.Micro stand-in (Caliburn.Micro is served by no registry here): Message.Attach, which calls a model's method when an
// element's event fires, written as Caliburn.Micro writes it: "[Event MouseDown] = [Action OnMouseDown($source, $eventArgs)]; [Event ...] = [...]".
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Caliburn.Micro;

/// <summary>Holds the <c>Message.Attach</c> attached property.</summary>
public static class Message
{
	public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

	private static readonly Regex s_Message = new(@"\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<method>\w+)\s*(\((?<parameters>[^)]*)\))?\s*\]");

	public static void SetAttach(DependencyObject d, string attachText) => d.SetValue(AttachProperty, attachText);

	private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (e.OldValue != null)
			return;
		foreach (Match match in s_Message.Matches(e.NewValue as string ?? string.Empty))
		{
			var eventInfo = d.GetType().GetEvent(match.Groups["event"].Value, BindingFlags.Public | BindingFlags.Instance)
				?? throw new ArgumentException("The element has no event " + match.Groups["event"].Value + ".");
			var parameters = match.Groups["parameters"].Value.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
			var action = new ActionMessage(d, match.Groups["method"].Value, parameters);
			eventInfo.AddEventHandler(d, Delegate.CreateDelegate(eventInfo.EventHandlerType, action, typeof(ActionMessage).GetMethod(nameof(ActionMessage.OnEvent))));
		}
	}

	/// <summary>One action: when the event fires, the first model up the element's tree with a public method of that name and number of parameters runs it.</summary>
	private sealed class ActionMessage
	{
		private readonly DependencyObject m_Element;
		private readonly string m_MethodName;
		private readonly string[] m_Parameters;

		public ActionMessage(DependencyObject element, string methodName, string[] parameters)
		{
			m_Element = element;
			m_MethodName = methodName;
			m_Parameters = parameters;
		}

		public void OnEvent(object sender, EventArgs eventArgs)
		{
			for (var current = m_Element; current != null; current = GetParent(current))
			{
				var model = (current as FrameworkElement)?.DataContext ?? (current as FrameworkContentElement)?.DataContext;
				var method = model?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == m_MethodName && m.GetParameters().Length == m_Parameters.Length);
				if (method == null)
					continue;
				var values = m_Parameters.Select(p => GetValue(p, eventArgs)).ToArray();
				method.Invoke(model, values);
				return;
			}
		}

		/// <summary>$source and $this: the element; $eventArgs: the event's arguments; $dataContext: the element's data context; else the text itself.</summary>
		private object GetValue(string parameter, EventArgs eventArgs)
		{
			switch (parameter.ToLowerInvariant())
			{
				case "$source":
				case "$this":
					return m_Element;
				case "$eventargs":
					return eventArgs;
				case "$datacontext":
					return (m_Element as FrameworkElement)?.DataContext ?? (m_Element as FrameworkContentElement)?.DataContext;
			}
			return parameter.Trim('\'');
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			return (element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
		}
	}
}
