using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
    public partial class NotificationList : Popup
    {
        readonly NotificationListViewModel _Reader;

        public NotificationList()
        {
            InitializeComponent();
            _Reader = new NotificationListViewModel();
            if (ViewLocator.LocateForModel(_Reader, null, null) is not FrameworkElement view)
                return;

            ViewModelBinder.Bind(_Reader, view, null);
            Presenter.Content = view;
        }

        public void MarkAllRead() => _Reader?.MarkAllRead();
    }
}
