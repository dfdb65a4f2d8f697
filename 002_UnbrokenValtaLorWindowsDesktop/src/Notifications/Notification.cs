/*
 * Holds the data for one notification: icon, message, error flag, raise time, a read time that can
 * be set and cleared, an optional display lifespan and optional buttons. Each button wraps a label
 * and an action in a command that runs the action and then removes its owning notification through
 * NotificationCenter. Dismiss performs the same removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
	public class Notification
	{
		/// <summary>
		/// Stays null unless the second constructor received at least one button.
		/// </summary>
		private readonly Caliburn.Micro.BindableCollection<NotificationButton> _buttons;

		private readonly DateTime _dateRaised;

		/// <summary>
		/// Null means unread; MarkRead sets it and MarkUnread clears it.
		/// </summary>
		private DateTime? _dateRead;

		private readonly ImageSource _icon;

		private readonly bool _isError;

		/// <summary>
		/// Null when the caller passed a null minLifeSpan; otherwise never below 7000.
		/// </summary>
		private readonly double? _lifeSpan;

		private readonly string _message;

		public Caliburn.Micro.BindableCollection<NotificationButton> Buttons
		{
			get
			{
				return _buttons;
			}
		}

		public DateTime DateRaised
		{
			get
			{
				return _dateRaised;
			}
		}

		public DateTime? DateRead
		{
			get
			{
				return _dateRead;
			}
			private set
			{
				_dateRead = value;
			}
		}

		public ImageSource Icon
		{
			get
			{
				return _icon;
			}
		}

		public bool IsError
		{
			get
			{
				return _isError;
			}
		}

		public double? LifeSpan
		{
			get
			{
				return _lifeSpan;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}
		}

		public Notification(ImageSource icon, string message, int? minLifeSpan = 0, bool isError = false)
		{
			_dateRaised = DateTime.Now;
			double? lifeSpan;
			if (!minLifeSpan.HasValue)
			{
				lifeSpan = null;
			}
			else
			{
				double value = minLifeSpan.Value;
				// Raises short values to the floor: the default 0 or 3000 gives 7000, while 10000
				// stays 10000.
				lifeSpan = Math.Max(value, 7000.0);
			}
			_lifeSpan = lifeSpan;
			_message = message;
			_icon = icon;
			_isError = isError;
		}

		public Notification(ImageSource icon, string message, IEnumerable<KeyValuePair<string, Action>> buttons, int? minLifeSpan = 0, bool isError = false)
		{
			_dateRaised = DateTime.Now;
			List<NotificationButton> source;
			double? lifeSpan;
			if (!minLifeSpan.HasValue)
			{
				lifeSpan = null;
			}
			else
			{
				double value = minLifeSpan.Value;
				lifeSpan = Math.Max(value, 7000.0);
			}
			_lifeSpan = lifeSpan;
			_message = message;
			_icon = icon;
			_isError = isError;
			// A null or empty button sequence leaves Buttons null rather than an empty collection.
			if (buttons == null)
			{
				return;
			}
			source = buttons.Select(CreateButton).ToList();
			if (source.Any())
			{
				_buttons = new Caliburn.Micro.BindableCollection<NotificationButton>(source);
			}
		}

		public void Dismiss()
		{
			NotificationCenter.RemoveNotification(this);
		}

		public void MarkRead()
		{
			DateRead = DateTime.Now;
		}

		public void MarkUnread()
		{
			DateRead = null;
		}

		private NotificationButton CreateButton(KeyValuePair<string, Action> button)
		{
			return new NotificationButton(this, button.Key, button.Value);
		}

		public class NotificationButton
		{
			private readonly Action _action;

			private readonly Notification _parent;

			private readonly ICommand _command;

			private readonly string _label;

			public ICommand Command
			{
				get
				{
					return _command;
				}
			}

			public string Label
			{
				get
				{
					return _label;
				}
			}

			public NotificationButton(Notification parent, string label, Action command)
			{
				_parent = parent;
				_label = label;
				_action = command;
				_command = new ActionCommand(Execute);
			}

			/// <summary>
			/// Runs the optional action first, then removes the parent, so the notification is
			/// removed even when no action was given.
			/// </summary>
			private void Execute()
			{
				_action?.Invoke();
				NotificationCenter.RemoveNotification(_parent);
			}
		}
	}
}
