using System;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
	/// <summary>
	/// The Windows notifications (Windows 10 and later): the system tray icon's notification, which Windows shows as a toast.
	/// The buttons of a notification stay in ValtaLor's own notification list, where NotificationCenter puts them too.
	/// </summary>
	public static class Win10Notifications
	{
		/// <summary>Windows 10 shows these notifications: what the options page says is only how they are chosen.</summary>
		public static string GetNotificationWarningMessage()
		{
			return Strings.MessageNotificationSystemDescription;
		}

		public static void SendAutomaticImportNotification()
		{
			App.ShowNotification(Strings.MessageGamesWereAutomaticallyImportedNoInput);
		}

		public static void SendAutomaticRomImportNotification(string results)
		{
			App.ShowNotification(results);
		}

		public static void SendCheevoBadgeDisabledNotification()
		{
			App.ShowNotification(Strings.MessageAchievementBadgeDisabledScanRequired);
		}

		public static void SendExpiredCredentialsNotification()
		{
			App.ShowNotification(Strings.MessageStorefrontCredentialsHaveExpired);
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
				App.ShowNotification(Strings.MessageValtaLorSentToTray);
			}
		}

		public static void SendPluginUpdateFoundNotification()
		{
			App.ShowNotification(Strings.MessageYouHavePluginsPendingUpdates);
		}

		public static void SendUpdateFoundNotification(string fileUrl, string fileName)
		{
			App.ShowNotification((fileUrl ?? string.Empty).Contains("Beta")
				? Strings.MessageNewBetaUpdateNotification
				: Strings.MessageNewOfficialUpdateNotification);
		}
	}
}
