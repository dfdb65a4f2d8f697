namespace Unbroken.ValtaLor.Windows.Desktop
{
    using Unbroken.ValtaLor.Properties;

    public static class Win7Notifications
    {
        public static string GetNotificationWarningMessage() => Strings.MessageOperatingSystemDoesntSupportToasts;

        public static void SendErrorNotification(string message) => App.ShowNotification(message);

        public static void SendInfoNotification(string message) => App.ShowNotification(message);

        public static void SendSentToTrayNotification()
        {
            if (Root.DataManager.Settings.DontSendTrayReminder)
            {
                return;
            }

            App.ShowNotification(Strings.MessageValtaLorSentToTray);
        }
    }
}
