/*
 * Backs a dialog where the user enters a profile name: the constructor preloads the saved name
 * from settings, AttachView keeps the hosting window, and Save writes the edited name back to
 * settings and closes the dialog. Labels read localized strings, and the privacy command opens a
 * fixed web page through Root.
 */
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogCredentialsPopupViewModel : ViewModelBase
    {
        public string CancelLabel { get { return Strings.LabelCancel; } }
        public string OkLabel { get { return Strings.LabelOk; } }
        public string MessagePart1 { get { return Strings.LabelGogCredentialsPopupContentPart1; } }
        public string MessagePart2 { get { return Strings.LabelGogCredentialsPopupContentPart2; } }

        public string PrivacyUrl { get { return "https://www.gog.com/account/settings/privacy"; } }
        /// <summary>
        /// A new ActionCommand that runs PrivacyAction is built on every read of this property.
        /// </summary>
        public ICommand PrivacyUrlCommand { get { return new ActionCommand(PrivacyAction); } }

        public string ProfileName { get; set; }

        public string ProfileNameLabel { get { return Strings.LabelProfileNameColon; } }
        public string Title { get { return Strings.LabelEnterGogProfileName; } }

        private Window _view;

        public GogCredentialsPopupViewModel()
            : base()
        {
            ProfileName = Root.DataManager.Settings.GogProfileName;
        }
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            // Only the first attached view is configured and kept; later calls still run the base
            // logic but change nothing here.
            if (_view != null)
                return;
            // Clears any application-wide cursor override so the dialog shows the normal pointer.
            Mouse.OverrideCursor = null;
            if (view is ThemedWindow window)
            {
                window.MinMaxVisibility = Visibility.Collapsed;
            }
            _view = view as Window;
        }

        public void Save()
        {
            // A null name is stored as an empty string, so the saved setting is never null.
            Root.DataManager.Settings.GogProfileName = ProfileName ?? string.Empty;
            // Setting DialogResult closes a window shown with ShowDialog and makes it return true,
            // so AttachView must have run first.
            _view.DialogResult = true;
        }

        private void PrivacyAction()
        {
            Root.OpenWebLink(PrivacyUrl);
        }
    }
}
