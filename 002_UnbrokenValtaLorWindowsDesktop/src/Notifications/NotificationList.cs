/*
 * A popup that shows the notification list: it creates its view model, finds a matching view
 * through Caliburn.Micro, binds the two and places the view in Presenter. MarkAllRead forwards to
 * that view model.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
    public partial class NotificationList : Popup
    {
        readonly NotificationListViewModel _ViewModel;

        public NotificationList()
        {
            InitializeComponent();
            _ViewModel = new NotificationListViewModel();
            // If no FrameworkElement view is found, Presenter stays empty, but the view model
            // still exists and MarkAllRead still reaches it.
            if (ViewLocator.LocateForModel(_ViewModel, null, null) is not FrameworkElement view)
                return;

            ViewModelBinder.Bind(_ViewModel, view, null);
            Presenter.Content = view;
        }

        public void MarkAllRead() => _ViewModel?.MarkAllRead();
    }
}
