namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
    public static class Win7Notifications
    {
        public static string GetNotificationWarningMessage()
        {
            return Unbroken.ValtaLor.Properties.Strings.MessageOperatingSystemDoesntSupportToasts;
        }

        public static void SendErrorNotification(string message)
        {
            App.ShowNotification(message);
        }

        public static void SendInfoNotification(string message)
        {
            App.ShowNotification(message);
        }

        public static void SendSentToTrayNotification()
        {
            if (!Root.DataManager.Settings.DontSendTrayReminder)
            {
                App.ShowNotification(Unbroken.ValtaLor.Properties.Strings.MessageValtaLorSentToTray);
            }
        }
    }
}
