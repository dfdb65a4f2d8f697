/*
 * Backs the notifications options page: it offers three notification types as key and label pairs,
 * keeps the chosen integer key and writes it back to the settings on Save.
 */
using System.Collections.Generic;
using Caliburn.Micro;
#pragma warning disable CS1591

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsNotificationsPageViewModel : OptionsPageViewModelBase
    {
        public string NotificationSystemDescription => Properties.Strings.MessageNotificationSystemDescription;

        public string NotificationSystemLabel => Properties.Strings.LabelNotificationSystemColon;

        public BindableCollection<KeyValuePair<int, string>> NotificationTypes => m_NotificationTypes;

        /// <summary>
        /// Holds the integer key, not the label; it has no change notification.
        /// </summary>
        public int SelectedType
        {
            get => m_SelectedType;
            set => m_SelectedType = value;
        }

        public OptionsNotificationsPageViewModel() : base(Properties.Strings.LabelNotifications)
        {
            // The raw stored integer is read before the list exists, and it is not checked against
            // the keys below.
            SelectedType = Root.DataManager.Settings.NotificationType;
            m_NotificationTypes = new BindableCollection<KeyValuePair<int, string>>();
            // The keys 0, 1 and 2 are the values stored in NotificationType, and the list order is
            // the display order.
            NotificationTypes.Add(new KeyValuePair<int, string>(0, Properties.Strings.LabelValtaLorNotificationsParensRecommended));
            NotificationTypes.Add(new KeyValuePair<int, string>(1, Properties.Strings.LabelWindowsNotifications));
            NotificationTypes.Add(new KeyValuePair<int, string>(2, Properties.Strings.LabelMessageBoxes));
        }
        public override void Save()
        {
            Root.DataManager.Settings.NotificationType = SelectedType;
        }

        private readonly BindableCollection<KeyValuePair<int, string>> m_NotificationTypes;
        private int m_SelectedType;
    }
}
