/*
 * Edits four system-tray settings for an options page. The constructor copies them from
 * Root.DataManager.Settings, and the page changes them through plain properties that raise no
 * change notification. Save writes them back and then shows or removes the tray icon to match. The
 * reminder setting is stored negated, so both load and save flip it. An OS-specific notification
 * warning text is also chosen, shown only when PremiumVisibility is not Visible.
 */
using global::System;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsSystemTrayPageViewModel : OptionsPageViewModelBase
    {
        #region AlwaysShowSystemTrayIcon

        private bool _alwaysShowSystemTrayIcon;

        public bool AlwaysShowSystemTrayIcon
        {
            get { return _alwaysShowSystemTrayIcon; }
            set { _alwaysShowSystemTrayIcon = value; }
        }
        
        public string AlwaysShowSystemTrayIconLabel
        {
            get { return Strings.LabelAlwaysShowSystemTrayIcon; }
        }
        #endregion


        #region CloseToSystemTray

        private bool _closeToSystemTray;

        public bool CloseToSystemTray
        {
            get { return _closeToSystemTray; }
            set { _closeToSystemTray = value; }
        }

        public string CloseToSystemTrayLabel
        {
            get { return Strings.LabelCloseToSystemTray; }
        }
        #endregion

        #region MinimizeToSystemTray

        private bool _minimizeToSystemTray;

        public bool MinimizeToSystemTray
        {
            get { return _minimizeToSystemTray; }
            set { _minimizeToSystemTray = value; }
        }

        public string MinimizeToSystemTrayLabel
        {
            get { return Strings.LabelMinimizeToSystemTray; }
        }
        #endregion

        public string NotificationMessage
        {
            get
            {
                // The choice rests on the OS major version alone: a major version of 6 uses the
                // Win7Notifications text, while 10 or higher uses Win10Notifications.
                return Environment.OSVersion.Version.Major < 10
                    ? Win7Notifications.GetNotificationWarningMessage()
                    : Win10Notifications.GetNotificationWarningMessage();
            }
        }

        public System.Windows.Visibility NotificationMessageVisibility
        {
            // Hidden and Collapsed both count as not Visible, so either one makes the message
            // visible. Only a Visible premium state collapses it.
            get { return PremiumVisibility != System.Windows.Visibility.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }

        #region ShowSendToTrayReminder

        private bool _showSendToTrayReminder;
        
        public bool ShowSendToTrayReminder
        {
            get { return _showSendToTrayReminder; }
            set { _showSendToTrayReminder = value; }
        }

        public string ShowSendToTrayReminderLabel
        {
            get { return Strings.LabelShowNotificationWhenSentToTray; }
        }
        #endregion

        public OptionsSystemTrayPageViewModel()
            : base(Strings.LabelSystemTray)
        {
            AlwaysShowSystemTrayIcon = Root.DataManager.Settings.AlwaysShowSystemTrayIcon;
            CloseToSystemTray = Root.DataManager.Settings.CloseToSystemTray;
            // Settings store the opposite flag, so a DontSendTrayReminder of false shows the
            // reminder option ticked.
            ShowSendToTrayReminder = !Root.DataManager.Settings.DontSendTrayReminder;
            MinimizeToSystemTray = Root.DataManager.Settings.MinimizeToSystemTray;
        }

        public override void Save()
        {
            Root.DataManager.Settings.AlwaysShowSystemTrayIcon = AlwaysShowSystemTrayIcon;
            Root.DataManager.Settings.CloseToSystemTray = CloseToSystemTray;
            Root.DataManager.Settings.DontSendTrayReminder = !ShowSendToTrayReminder;
            Root.DataManager.Settings.MinimizeToSystemTray = MinimizeToSystemTray;
            
            // All four settings are assigned before the icon is touched, so they are already
            // written even if creating or closing the icon throws. Only AlwaysShowSystemTrayIcon
            // drives the icon here; CloseToSystemTray and MinimizeToSystemTray are just stored.
            if (!AlwaysShowSystemTrayIcon)
            {
                App.CloseTaskbarIcon();
                return;
            }
            App.CreateTaskbarIcon();
        }
    }
}
