/*
 * Represents one checkable media kind in the media page's list, pairing the export kind with its
 * display name.
 */
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidMediaTypeViewModel : PropertyChangedBase
    {
        private bool m_IsSelected;
        private string m_Name;
        private ExportToAndroidMediaType m_MediaType;

        /// <summary>
        /// Name and MediaType raise no change notification, so changes made after construction
        /// won't refresh a bound view.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public ExportToAndroidMediaType MediaType
        {
            get { return m_MediaType; }
            set { m_MediaType = value; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // Assigning the same value raises nothing, so SelectAll and SelectNone notify only
                // the rows that actually change.
                if (m_IsSelected == value)
                    return;

                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType mediaType, string name, bool isSelected)
        {
            MediaType = mediaType;
            Name = name;
            // This goes through the setter: true differs from the default false and raises one
            // notification.
            IsSelected = isSelected;
        }
    }
}
