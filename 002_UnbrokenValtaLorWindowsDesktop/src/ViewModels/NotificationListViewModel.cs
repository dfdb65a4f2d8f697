/*
 * Shows the current notifications as a bindable list of Caliburn.Micro views and keeps that list
 * in step with NotificationCenter. Each notification is wrapped in a non-tray
 * NotificationViewModel, and a view is located and bound for it; a notification whose view can't
 * be located is left out. The dictionary and the bindable collection hold the same views, and
 * every add or remove must touch both. Event handlers are attached in the constructor, and Dispose
 * must be called to detach them.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class NotificationListViewModel : PropertyChangedBase, IDisposable {

        public string ClearAllLabel {
            get {
                return Unbroken.ValtaLor.Properties.Strings.LabelClearAll;
            }
        }

        public ActionCommand DismissAllCommand {
            get {
                return new ActionCommand(DismissAll);
            }
        }

        public ActionCommand MarkAllReadCommand {
            get {
                return new ActionCommand(MarkAllRead);
            }
        }

        public BindableCollection<FrameworkElement> Notifications {
            get {
                return m_Notifications;
            }
        }

        public string NoNotificationsLabel {
            get {
                return Unbroken.ValtaLor.Properties.Strings.LabelThereAreNoNotifications;
            }
        }

        /// <summary>
        /// Maps each wrapper to its bound view, so a dismissal can find the element to remove from
        /// Notifications.
        /// </summary>
        private readonly Dictionary<NotificationViewModel, FrameworkElement> _NotificationLookup = new Dictionary<NotificationViewModel, FrameworkElement>();

        private readonly BindableCollection<FrameworkElement> m_Notifications = new BindableCollection<FrameworkElement>();

        public NotificationListViewModel() {
            foreach (var notif in NotificationCenter.Notifications) {
                var vm = new NotificationViewModel(notif, false);
                var view = ViewLocator.LocateForModel(vm, null, null) as FrameworkElement;
                
                if (view != null) {
                    ViewModelBinder.Bind(vm, view, null);
                    _NotificationLookup[vm] = view;
                }
            }

            // Update-found notifications come first, and the rest follow, newest first; for
            // example, an update notification from yesterday sorts above any other notification
            // from today.
            this.Notifications.AddRange(_NotificationLookup.OrderBy(n => n.Key.Notification is UpdateFoundNotification ? 0 : 1).ThenByDescending(n => n.Key.DateRaised).Select(n => n.Value));

            // These subscriptions keep this instance reachable from the event source until Dispose
            // removes them.
            NotificationCenter.NotificationRaised += NotificationRaised;
            NotificationCenter.NotificationDismissed += NotificationDismissed;
        }

        public void DismissAll() {
            // The keys are copied first, so entries removed from the dictionary during the loop,
            // as NotificationDismissed does, can't break the enumeration.
            foreach (var vm in _NotificationLookup.Keys.ToList()) {
                NotificationCenter.RemoveNotification(vm.Notification);
            }
        }

        public void Dispose() {
            NotificationCenter.NotificationRaised -= NotificationRaised;
            NotificationCenter.NotificationDismissed -= NotificationDismissed;
        }

        public void MarkAllRead() {
            // MarkRead skips notifications that are already read, so calling this again does
            // nothing.
            foreach (var notifVm in _NotificationLookup.Keys.ToList()) {
                notifVm.MarkRead();
            }
        }

        void NotificationRaised(Notification notif) {
            // The work runs through Threading.Invoke at Input priority. Inserting at index 0 puts
            // a new notification at the top, even above the update notifications placed first at
            // construction.
            Threading.Invoke(() => {
                var vm = new NotificationViewModel(notif, false);
                var view = ViewLocator.LocateForModel(vm, null, null) as FrameworkElement;

                if (view != null) {
                    ViewModelBinder.Bind(vm, view, null);
                    _NotificationLookup[vm] = view;
                    this.Notifications.Insert(0, view);
                }
            }, System.Windows.Threading.DispatcherPriority.Input);
        }

        void NotificationDismissed(Notification notif) {
            // A notification with no entry, such as one whose view was never found, is ignored.
            var vm = _NotificationLookup.Keys.FirstOrDefault(m => m.Notification == notif);

            if (vm != null && _NotificationLookup.Remove(vm, out var view)) {
                this.Notifications.Remove(view);
            }
        }
    }
}
