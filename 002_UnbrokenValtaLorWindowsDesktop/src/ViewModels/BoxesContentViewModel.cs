using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The games as boxes (images with their titles) that wrap in rows; keeps the sizes found for each game's
    /// image so that rows keep their heights while scrolling.
    /// </summary>
    public class BoxesContentViewModel : ContentViewModelBase
    {
        private Visibility m_TextVisibility;

        public BoxesContentViewModel(bool showScrollBar, bool showLogo, Visibility textVisibility)
            : base(showScrollBar, showLogo)
        {
            m_TextVisibility = textVisibility;
            BoxItemViewModel.ResetWidthsAndHeights();
        }

        /// <summary>The image sizes found per game id (dynamic box sizing).</summary>
        public Dictionary<string, Size> CachedSizes { get; } = new Dictionary<string, Size>();

        /// <summary>The list view of the boxes (null until the view shows).</summary>
        public ListView ListView => View == null ? null : FindVisualChildren<ListView>(View).FirstOrDefault();

        /// <summary>Whether the titles show under every box.</summary>
        public Visibility TextVisibility
        {
            get => m_TextVisibility;
            set
            {
                if (m_TextVisibility == value)
                {
                    return;
                }

                m_TextVisibility = value;
                NotifyOfPropertyChange(() => TextVisibility);
                foreach (var item in Items.OfType<BoxItemViewModel>())
                {
                    item.ImageTextBorderVisibility = value;
                }
            }
        }

        /// <summary>Keeps the scroll bar clear of the working panel when that shows.</summary>
        public Thickness VerticalScrollBarMargin => new Thickness(0, 0, 0, App.MainViewModel?.WorkingControlHeight ?? 0);

        protected override ItemViewModelBase CreateItem(Game game, bool selected) => new BoxItemViewModel(game, selected, this, m_TextVisibility);
    }
}
