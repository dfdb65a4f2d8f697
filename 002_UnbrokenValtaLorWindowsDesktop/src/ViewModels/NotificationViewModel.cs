/*
 * Adapts one Notification for data binding by forwarding its fields as read-only properties and
 * exposing its actions as commands. Read-state changes go through NotificationCenter. DateRead
 * only reads through to the notification, so each change raises PropertyChanged by hand. Every
 * command getter builds a new ActionCommand on each read.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class NotificationViewModel : PropertyChangedBase {

        /// <summary>
        /// Set once by the constructor and only exposed through IsInTray; the list view model
        /// always passes false.
        /// </summary>
        private readonly bool _IsInTray;
        private readonly Notification _Notification;

        public BindableCollection<Notification.NotificationButton> Buttons {
            get {
                return _Notification.Buttons;
            }
        }

        public DateTime DateRaised {
            get {
                return _Notification.DateRaised;
            }
        }

        public DateTime? DateRead {
            get {
                return _Notification.DateRead;
            }
        }

        public ActionCommand DismissCommand {
            get {
                return new ActionCommand(Dismiss);
            }
        }

        public System.Windows.Media.ImageSource Icon {
            get {
                return _Notification.Icon;
            }
        }

        public bool IsError {
            get {
                return _Notification.IsError;
            }
        }

        public bool IsInTray {
            get {
                return _IsInTray;
            }
        }

        public double? LifeSpan {
            get {
                return _Notification.LifeSpan;
            }
        }

        public ActionCommand MarkReadCommand {
            get {
                return new ActionCommand(MarkRead);
            }
        }

        public ActionCommand MarkUnreadCommand {
            get {
                return new ActionCommand(MarkUnread);
            }
        }

        public string Message {
            get {
                return _Notification.Message;
            }
        }

        public Notification Notification {
            get {
                return _Notification;
            }
        }

        public ActionCommand ToggleReadCommand {
            get {
                return new ActionCommand(ToggleRead);
            }
        }

        public NotificationViewModel(Notification notification, bool isInTray) {
            // A null notification throws, so every getter below can dereference it without a
            // check.
            _Notification = notification ?? throw new ArgumentNullException(nameof(notification));
            _IsInTray = isInTray;
        }

        public void Dismiss() {
            Notification.Dismiss();
        }

        public void MarkRead() {
            // The guard makes repeated calls harmless: a notification that is already read
            // triggers no NotificationCenter call and no change event.
            if (!this.DateRead.HasValue) {
                NotificationCenter.MarkNotificationRead(this.Notification);
                // Without this event, bound views would keep showing the old DateRead, because the
                // property holds no value of its own.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DateRead)));
            }
        }

        public void MarkUnread() {
            if (this.DateRead.HasValue) {
                NotificationCenter.MarkNotificationUnread(this.Notification);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.DateRead)));
            }
        }

        /// <summary>
        /// Private and reached only through ToggleReadCommand; whether DateRead has a value decides
        /// the direction.
        /// </summary>
        void ToggleRead() {
            if (this.DateRead.HasValue) {
                this.MarkUnread();
            } else {
                this.MarkRead();
            }
        }
    }
}
