/*
 * Routes every user-facing notice to one of three outputs chosen by the stored NotificationType
 * setting: an in-app NotificationTray popup, an OS toast (Win10Notifications when the OS major
 * version is at least 10, otherwise Win7Notifications), or a themed message box. Each notice is
 * first registered in a shared concurrent set by NewNotification, which raises NotificationRaised
 * and, in in-app mode, queues the tray. The Send* methods then handle the other modes. A missing
 * setting counts as in-app mode. An out-of-range value is rewritten to in-app mode and shows the
 * tray directly. The sync lock and the tray field together keep at most one tray window open, and
 * each tray clears the field when it closes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications
{
	public static class NotificationCenter
	{
		/// <summary>
		/// Stored in settings as an int, and every switch below compares against these casts. Value
		/// 0 is in-app mode, which is also the fallback when settings are missing.
		/// </summary>
		public enum NotificationTypes
		{
			ValtaLorNotifications,
			WindowsNotifications,
			MessageBoxes
		}

		/// <summary>
		/// Guards the check-then-create sequence around tray so that two callers cannot both see it
		/// as null and open two windows.
		/// </summary>
		private static object sync = new object();

		/// <summary>
		/// Used as a set: keys are the live notifications and values are always null. Adding a
		/// duplicate has no effect.
		/// </summary>
		private static readonly ConcurrentDictionary<Notification, object> notifications =
			new ConcurrentDictionary<Notification, object>();

		/// <summary>
		/// The currently open tray window, or null. Each tray's Closed handler resets it to null,
		/// so a new one can open.
		/// </summary>
		private static NotificationTray tray = null;

		private static ImageSource errorImage = null;

		/// <summary>
		/// Lazily loads the error icon from the application resource pack and freezes it, so other
		/// threads can use it. If loading throws, null is returned and nothing is cached, so the
		/// next call tries again. The first access is not locked, so concurrent first calls may
		/// each build an image, and the last assignment wins.
		/// </summary>
		static ImageSource ErrorImage
		{
			get
			{
				if (errorImage != null)
				{
					return errorImage;
				}

				try
				{
					var c = new BitmapImage();
					c.BeginInit();
					c.UriSource = new Uri("pack://application:,,,/WpfResources/ValtaLorError.png");
					c.EndInit();
					c.Freeze();
					errorImage = c;
					return errorImage;
				}
				catch
				{
					return null;
				}
			}
		}

		private static ImageSource defaultImage = null;

		/// <summary>
		/// Converts the embedded logo bitmap once and freezes it for cross-thread use. Unlike
		/// ErrorImage, a failure here is not caught and reaches the caller.
		/// </summary>
		static ImageSource DefaultImage
		{
			get
			{
				if (defaultImage != null)
				{
					return defaultImage;
				}

				var c = ImageProcessor.BuildSourceFromBitmap(Resources.Logo128);
				c.Freeze();
				defaultImage = c;
				return defaultImage;
			}
		}

		/// <summary>
		/// The Keys property of ConcurrentDictionary returns a snapshot, so enumerating it while
		/// notifications are added or removed does not throw.
		/// </summary>
		public static IEnumerable<Notification> Notifications => notifications.Keys;

		public static event Action<Notification> NotificationRaised;
		public static event Action<Notification> NotificationRead;
		public static event Action<Notification> NotificationUnread;
		public static event Action<Notification> NotificationDismissed;

		public static void MarkNotificationRead(Notification notification)
		{
			// Unregistered or null notifications are ignored, so the read event fires only for
			// entries still held in the set.
			if (notification == null || !notifications.ContainsKey(notification))
			{
				return;
			}

			// Update notices can never be marked read from here, so they keep their unread state.
			if (notification is UpdateFoundNotification)
			{
				return;
			}

			notification.MarkRead();
			NotificationRead?.Invoke(notification);
		}

		public static void MarkNotificationUnread(Notification notification)
		{
			if (notification == null || !notifications.ContainsKey(notification))
			{
				return;
			}

			notification.MarkUnread();
			NotificationUnread?.Invoke(notification);
		}

		/// <summary>
		/// Raises NotificationDismissed only when TryRemove actually removed the entry. Removing
		/// the same notification twice therefore fires the event once. Update notices cannot be
		/// removed through this method.
		/// </summary>
		public static void RemoveNotification(Notification notification)
		{
			if (notification == null)
			{
				return;
			}
			if (notification is UpdateFoundNotification)
			{
				return;
			}

			object o;
			var removed = notifications.TryRemove(notification, out o);
			if (removed)
			{
				NotificationDismissed?.Invoke(notification);
			}
		}

		public static void SendAutomaticImportNotification()
		{
			// SendInputNotification already registers the notice and, in in-app mode, queues the
			// tray. That is why the ValtaLorNotifications case below just returns.
			var n = SendInputNotification(Strings.MessageGamesWereAutomaticallyImportedv2,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelManageStorefronts,
						() => App.MainViewModel.InvokeOnUiThread(ManageStorefrontsMenuAction.Go))
				}, null);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						// The Windows 10 path has its own toast for this event. Older systems get
						// a plain info toast using the text variant without the action prompt.
						Win10Notifications.SendAutomaticImportNotification();
					}
					else
					{
						Win7Notifications.SendInfoNotification(Strings.MessageGamesWereAutomaticallyImportedNoInput);
					}

					return;

				// Message-box mode shows nothing for this notice. It stays only in the registered
				// set.
				case (int) NotificationTypes.MessageBoxes:
					return;

				// Reached for an unknown stored value, for example 7. NewNotification saw 7 and
				// queued no tray, so the setting is reset to 0 and the tray is opened here,
				// without the sound that the queued path plays.
				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						// The tray window is created inside the Invoke call, so the null check
						// above and this assignment both happen under the lock.
						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		public static void SendAutomaticRomImportNotification(int platforms, int games,
			IEnumerable<string> results)
		{
			// Arguments are passed games first and then platforms. For games = 12 and platforms =
			// 3, the format string receives "12" as argument 0 and "3" as argument 1.
			var resultString = string.Format(CultureInfo.CurrentCulture,
				Strings.MessageGamesAutoImportedSuccessfullyDownloadingMedia,
				games.ToString(CultureInfo.CurrentCulture),
				platforms.ToString(CultureInfo.CurrentCulture));

			// No lifespan argument is given here, so the default of 0 applies. The other input
			// notices in this class pass null.
			var n = SendInputNotification(resultString,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelViewResults,
						() => App.MainViewModel.InvokeOnUiThread(() =>
						{
							// The results sequence is captured and only enumerated when the user
							// opens the list. The view model is built on the priority queue, and
							// the dialog is then shown through Threading.Invoke.
							Threading.PriorityQueue(() =>
							{
								var vm = new ListWindowViewModel(Strings.LabelAutomatedRomImportResults,
									Strings.LabelFollowActionsWereTakingByAutomatedRomImport, results);
								var s = new WindowManager();
								Threading.Invoke(() => { s.ShowDialog(vm); });
							});
						}))
				});

		    // Does the same tray creation as the inline lambdas in the other methods. It is called
		    // only from the default branch below while sync is held.
		    void ShowNotificationTray()
		    {
		        {
		            tray = new NotificationTray(n);
		            tray.Closed += (a, b) => tray = null;
		            tray.Show();
		        }
		    }

		    switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendAutomaticRomImportNotification(resultString);
					}
					else
					{
						Win7Notifications.SendInfoNotification(resultString);
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(ShowNotificationTray);
					}

					return;
			}
		}

		public static void SendAutomaticRomImportFeatureNotification()
		{
			var n = SendInputNotification(Strings.MessageValtaLorCanAutoImportRoms,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelOpenGamesFolder,
						() => App.MainViewModel.InvokeOnUiThread(OpenValtaLorGamesFolderMenuAction.Go))
				}, null);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int)NotificationTypes.ValtaLorNotifications:
					return;

				case (int)NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendInfoNotification(Strings.MessageValtaLorCanAutoImportRoms);
					}
					else
					{
						Win7Notifications.SendInfoNotification(Strings.MessageValtaLorCanAutoImportRoms);
					}

					return;

				case (int)NotificationTypes.MessageBoxes:
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int)NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		public static void SendCheevoBadgeDisabledNotification()
		{
			// Dereferences Settings directly, so this needs loaded settings; the switch below uses
			// null-conditional access instead. When the user has turned warnings off, nothing is
			// registered or shown.
			if (Root.DataManager.Settings.DisableCheevoWarnings)
			{
				return;
			}

			var n = SendInputNotification(Strings.MessageAchievementBadgeDisabledScanRequired,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelScanNow, () =>
					{
						// Each click creates a new scanner and runs its OnSelect on the UI thread.
						var importer = new global::ValtaLor.Writers.AchievementScanner(null, false);
						App.MainViewModel.InvokeOnUiThread(importer.OnSelect);
					})
				});

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendCheevoBadgeDisabledNotification();
					}
					else
					{
						// Before Windows 10 there is no actionable toast, so a yes/no prompt
						// stands in. The scan runs only on Yes.
						App.MainViewModel.InvokeOnUiThread(() =>
						{
							var result = MessageBoxManager.PromptYesNo(
								Strings.MessageAchievementBadgeDisabledScanRequiredWouldYouLikeToScanNow);
							if (result != MessageBoxResult.Yes)
							{
								return;
							}

							var importer = new global::ValtaLor.Writers.AchievementScanner(null, false);
							importer.OnSelect();
						});
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					// Same prompt-and-scan flow as the pre-Windows 10 branch, used when the user
					// chose message boxes.
					App.MainViewModel.InvokeOnUiThread(() =>
					{
						var result = MessageBoxManager.PromptYesNo(
							Strings.MessageAchievementBadgeDisabledScanRequiredWouldYouLikeToScanNow);
						if (result != MessageBoxResult.Yes)
						{
							return;
						}

						var importer = new global::ValtaLor.Writers.AchievementScanner(null, false);
						importer.OnSelect();
					});
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		public static void SendExpiredCredentialsNotification()
		{
			var n = SendInputNotification(Strings.MessageStorefrontCredentialsHaveExpired,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelManageStorefronts,
						() => { App.MainViewModel.InvokeOnUiThread(ManageStorefrontsMenuAction.Go); })
				}, null);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendExpiredCredentialsNotification();
					}
					else
					{
						Win7Notifications.SendInfoNotification(
							Strings.MessageStorefrontCredentialsHaveExpired);
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		/// <summary>
		/// Every notice passes through here first. It is added to the set, and NotificationRaised
		/// fires even if the notice was already present. Only in in-app mode is a tray scheduled;
		/// every other mode is left to the caller's own switch.
		/// </summary>
		private static void NewNotification(Notification notification)
		{
			notifications.TryAdd(notification, null);
			NotificationRaised?.Invoke(notification);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					// Work is pushed to the priority queue so the caller is not blocked by the
					// wait below.
					Threading.PriorityQueue(() =>
					{
						lock (sync)
						{
							// If a tray is already open, this notice is only registered and is not
							// shown now.
							if (tray != null)
							{
								return;
							}

							// Polls every 150 ms while the main window is moving, and keeps
							// holding sync the whole time. Any other tray request waits on the
							// lock until the move ends.
							while (App.MainViewModel.IsMoving)
							{
								Thread.Sleep(150);
							}

							Threading.Invoke(() =>
							{
								// The exclamation sound plays only on this in-app path, not when a
								// default branch opens the tray.
								System.Media.SystemSounds.Exclamation.Play();
								tray = new NotificationTray(notification);
								tray.Closed += (_, __) => tray = null;
								tray.Show();
							});
						}
					});
					return;

				default:
					return;
			}
		}

		public static void SendErrorNotification(string message, int minimumLifeSpan = 0)
		{
			// The last argument is true here and false for info and input notices. It is used
			// together with ErrorImage.
			var notification = new Notification(ErrorImage, message, minimumLifeSpan, true);
			NewNotification(notification);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendErrorNotification(message);
					}
					else
					{
						Win7Notifications.SendErrorNotification(message);
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					// Shown with the main view as owner, through Threading.Invoke.
					Threading.Invoke(() => { MessageBoxManager.ShowError(App.MainView, message); });
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(notification);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		/// <summary>
		/// Registers an actionable notice and returns it, so callers can hand the same instance to
		/// their own tray branch. Each action pairs a button label with the callback it runs.
		/// </summary>
		public static Notification SendInputNotification(string message,
			IEnumerable<KeyValuePair<string, Action>> actions, int? minimumLifeSpan = 0)
		{
			var i = new Notification(DefaultImage, message, actions, minimumLifeSpan, false);
			NewNotification(i);
			return i;
		}

		/// <summary>
		/// Plain text notice with the default logo. The message text is passed unchanged to
		/// whichever output the setting selects.
		/// </summary>
		public static void SendInfoNotification(string message, int minimumLifeSpan = 0)
		{
			var notification = new Notification(DefaultImage, message, minimumLifeSpan, false);
			NewNotification(notification);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int)NotificationTypes.ValtaLorNotifications:
					return;

				case (int)NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendInfoNotification(message);
					}
					else
					{
						Win7Notifications.SendInfoNotification(message);
					}

					return;

				case (int)NotificationTypes.MessageBoxes:
					Threading.Invoke(() => { MessageBoxManager.ShowInfo(App.MainView, message); });
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int)NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(notification);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		public static void SendSentToTrayNotification()
		{
			// Dereferences Settings directly, like the achievement warning. The early return keeps
			// the reminder from being registered at all once the user opts out.
			if (Root.DataManager.Settings.DontSendTrayReminder)
			{
				return;
			}

			var n = SendInputNotification(Strings.MessageValtaLorSentToTray,
				new[]
				{
					new KeyValuePair<string, Action>(Strings.LabelStopRemindingMe,
						() => { Root.DataManager.Settings.DontSendTrayReminder = true; })
				});

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendSentToTrayNotification();
					}
					else
					{
						Win7Notifications.SendSentToTrayNotification();
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		/// <summary>
		/// Builds the Notification directly rather than through SendInputNotification. The effect
		/// is the same: it is registered and raised by NewNotification.
		/// </summary>
		public static void SendPluginUpdateFoundNotification()
		{
			var text = Strings.MessageYouHavePluginsPendingUpdates;

			var n = new Notification(DefaultImage, text, new[]
			{
				new KeyValuePair<string, Action>(Strings.LabelOpenPluginManager,
					() => App.MainViewModel.InvokeOnUiThread(PluginManagerViewModel.OpenToHasUpdates))
			}, 0, false);
			NewNotification(n);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendPluginUpdateFoundNotification();
					}
					else
					{
						// Without Windows 10 toasts, and in message-box mode below, the plugin
						// manager opens straight away instead of showing any notice.
						App.MainViewModel.InvokeOnUiThread(PluginManagerViewModel.OpenToHasUpdates);
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					App.MainViewModel.InvokeOnUiThread(PluginManagerViewModel.OpenToHasUpdates);
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}

		public static void SendUpdateFoundNotification(string version, string downloadUrl)
		{

			// Version must not be null, because Contains is called on it. A version string
			// containing "Beta" selects the beta wording, and any other string selects the
			// official wording.
			var messageText = version.Contains("Beta")
				? Strings.MessageNewBetaUpdateNotification
				: Strings.MessageNewOfficialUpdateNotification;

			// An UpdateFoundNotification is immune to MarkNotificationRead and RemoveNotification,
			// so it stays listed until the application ends.
			var n = new UpdateFoundNotification(DefaultImage, messageText, new[]
			{
				new KeyValuePair<string, Action>(Strings.LabelDownload,
					() => App.MainViewModel.DownloadUpdate(version, downloadUrl))
			}, 0, false);
			NewNotification(n);

			switch (Root.DataManager?.Settings?.NotificationType ?? 0)
			{
				case (int) NotificationTypes.ValtaLorNotifications:
					return;

				case (int) NotificationTypes.WindowsNotifications:
					if (Environment.OSVersion.Version.Major >= 10)
					{
						Win10Notifications.SendUpdateFoundNotification(version, downloadUrl);
					}
					else
					{
						// Prompt paths switch to the question-form strings. The lambda captures
						// the messageText variable after this reassignment, so the prompt shows
						// the new text.
						messageText = version.Contains("Beta")
							? Strings.MessageNewBetaUpdate
							: Strings.MessageNewOfficialUpdate;
						App.MainViewModel.InvokeOnUiThread(() =>
						{
							var result = MessageBoxManager.PromptYesNo(messageText);
							if (result != MessageBoxResult.Yes)
							{
								return;
							}

							// The update is downloaded only when the user answers Yes, using the
							// same call as the notice's Download button.
							App.MainViewModel.DownloadUpdate(version, downloadUrl);
						});
					}

					return;

				case (int) NotificationTypes.MessageBoxes:
					messageText = version.Contains("Beta")
						? Strings.MessageNewBetaUpdate
						: Strings.MessageNewOfficialUpdate;
					App.MainViewModel.InvokeOnUiThread(() =>
					{
						var result = MessageBoxManager.PromptYesNo(messageText);
						if (result != MessageBoxResult.Yes)
						{
							return;
						}

						App.MainViewModel.DownloadUpdate(version, downloadUrl);
					});
					return;

				default:
					if (Root.DataManager?.Settings != null)
					{
						Root.DataManager.Settings.NotificationType = (int) NotificationTypes.ValtaLorNotifications;
					}

					// This branch shows the update notice in the tray. Because such notices cannot
					// be removed, later calls add further entries to the set.
					lock (sync)
					{
						if (tray != null)
						{
							return;
						}

						Threading.Invoke(() =>
						{
							tray = new NotificationTray(n);
							tray.Closed += (a, b) => tray = null;
							tray.Show();
						});
					}

					return;
			}
		}
	}
}
