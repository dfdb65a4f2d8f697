using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The base of the main window's game views (boxes, list): holds the shown games as item view models,
    /// their order and selection, the scroll position, and keeps the details panel and the controls bar
    /// in step with the selection.
    /// </summary>
    public abstract partial class ContentViewModelBase : ViewModelBase
    {
        private BindableCollection<ItemViewModelBase> m_Items = new BindableCollection<ItemViewModelBase>();
        private double m_FontSize = 13.0;
        private FontFamily m_FontFamily;
        private string m_Title;
        private Visibility m_LogoVisibility;
        private ScrollBarVisibility m_ScrollBarVisibility;
        private double? m_PendingScrollPosition;
        private bool m_SelectionChangePending;
        private bool m_SuppressSelectionEvents;

        protected ContentViewModelBase(bool showScrollBar, bool showLogo)
        {
            m_ScrollBarVisibility = showScrollBar ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
            m_LogoVisibility = showLogo ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>The games shown, in their order.</summary>
        public BindableCollection<ItemViewModelBase> Items
        {
            get => m_Items;
            private set
            {
                m_Items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        /// <summary>The selected items, in the shown order.</summary>
        public IList<ItemViewModelBase> SelectedItems => Items.Where(i => i != null && i.IsSelected).ToList();

        /// <summary>What is shown (all games, or the sidebar filter and its value).</summary>
        public string Title
        {
            get => m_Title;
            private set
            {
                m_Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        /// <summary>Shows the title line while the sidebar (which otherwise names the list) is hidden.</summary>
        public Visibility LogoVisibility
        {
            get => m_LogoVisibility;
            set
            {
                if (m_LogoVisibility == value)
                {
                    return;
                }

                m_LogoVisibility = value;
                NotifyOfPropertyChange(() => LogoVisibility);
            }
        }

        public ScrollBarVisibility ScrollBarVisibility
        {
            get => m_ScrollBarVisibility;
            set
            {
                if (m_ScrollBarVisibility == value)
                {
                    return;
                }

                m_ScrollBarVisibility = value;
                NotifyOfPropertyChange(() => ScrollBarVisibility);
            }
        }

        /// <summary>Options, Features: the games move only when the scroll bar's thumb is let go (the page keeps the setting inverted).</summary>
        public bool DeferredScrolling => !Root.DataManager.Settings.UseDeferredScrolling;

        /// <summary>The scroll bar in the selection colour when Options colorize it, else the system's.</summary>
        public Brush ScrollBarBrush => Root.DataManager.Settings.ColorizeScrollBar ? SelectionBackgroundBrush : SystemColors.ControlBrush;

        /// <summary>The selected games marked in the selection colour when Options colorize them, else the system's.</summary>
        public Brush GameSelectionBrush => Root.DataManager.Settings.ColorizeGameSelections ? SelectionBackgroundBrush : SystemColors.HighlightBrush;

        /// <summary>The lines between the games (the list's rows) in the selection colour when Options colorize them, else the theme's separator colour.</summary>
        public Brush GameDividerBrush => Root.DataManager.Settings.ColorizeGameDividers ? SelectionBackgroundBrush : SeparatorBrush;

        /// <summary>The height of one line of game text (list rows, box captions), in the theme's font once the view shows.</summary>
        public double FontLineHeight => Math.Ceiling((m_FontFamily ?? SystemFonts.MessageFontFamily).LineSpacing * m_FontSize);

        /// <summary>The room of one box (image, caption and spacing) at the current box size.</summary>
        public virtual Size BoxChildSize
        {
            get
            {
                var settings = Root.DataManager.Settings;
                var boxSize = App.MainViewModel?.BoxSize ?? 0.1;
                var height = 1450 * boxSize + 110;
                var width = 1000 * boxSize + settings.NextBoxSpacingHorizontal + settings.NextBoxPaddingHorizontal * 2 + 10;
                return new Size(width, height);
            }
        }

        /// <summary>Fills the view with the games, in the order of sortBy (or the main window's "arrange by").</summary>
        public void Populate(List<Game> games, string title, Guid populationInstance, List<string> selectedGameIds, double scrollPosition, string sortBy)
        {
            var arrangeBy = string.IsNullOrEmpty(sortBy) ? App.MainViewModel?.ArrangeBy : sortBy;
            var descending = string.IsNullOrEmpty(sortBy) && App.MainViewModel?.ArrangeByDesc == true;
            var ordered = GameArrangement.Arrange(games ?? new List<Game>(), arrangeBy, descending);
            var selected = new HashSet<string>(selectedGameIds ?? new List<string>());

            var items = new List<ItemViewModelBase>(ordered.Count);
            foreach (var game in ordered)
            {
                if (App.MainViewModel != null && App.MainViewModel.PopulationInstance != populationInstance)
                {
                    // A newer population has started; it fills the view.
                    return;
                }

                items.Add(CreateItem(game, selected.Contains(game.Id)));
            }

            Threading.Invoke(() =>
            {
                var old = Items;
                foreach (var item in old)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }

                m_SuppressSelectionEvents = true;
                foreach (var item in items)
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                }

                Title = title;
                Items = new BindableCollection<ItemViewModelBase>(items);
                m_SuppressSelectionEvents = false;

                foreach (var item in old.Except(items))
                {
                    item.Dispose();
                }

                m_PendingScrollPosition = scrollPosition;
                ApplyPendingScrollPosition();

                // The games were read anew: the details show the selected game's current data, even when it was shown already.
                OnSelectionChanged(true);
            });
        }

        /// <summary>The first selected item, or null.</summary>
        public ItemViewModelBase GetSelectedItem() => Items.FirstOrDefault(i => i != null && i.IsSelected);

        /// <summary>Selects this one item (and no other), shows it, then runs the action.</summary>
        public void SelectItem(ItemViewModelBase item, Action action = null)
        {
            if (item == null)
            {
                return;
            }

            m_SuppressSelectionEvents = true;
            foreach (var other in Items.Where(i => i != item && i.IsSelected))
            {
                other.IsSelected = false;
            }

            item.IsSelected = true;
            m_SuppressSelectionEvents = false;

            OnSelectionChanged();
            BringSelectedItemIntoView();
            action?.Invoke();
        }

        /// <summary>Shows the selected game's current data in the details panel (when the panel is shown), even when it is the game shown already.</summary>
        public void RefreshGameDetails() => ShowSelectedGameDetails(true);

        // refresh: the game shown already is shown anew (its data or pictures changed); else only another game is shown
        private void ShowSelectedGameDetails(bool refresh)
        {
            var main = App.MainViewModel;
            if (main == null || !main.ShowGameDetails)
            {
                return;
            }

            var game = GetSelectedItem()?.Game;
            if (game == null || (!refresh && main.GameDetailsViewModel?.Game == game))
            {
                return;
            }

            main.GameDetailsViewModel = new GameDetailsViewModel(game, null);
        }

        /// <summary>Scrolls the view so that the first selected item shows.</summary>
        public void BringSelectedItemIntoView()
        {
            var selected = GetSelectedItem();
            if (selected == null || View == null)
            {
                return;
            }

            Threading.InvokeBackground(() =>
            {
                var selector = FindVisualChildren<ListBox>(View).FirstOrDefault() as ItemsControl
                    ?? FindVisualChildren<DataGrid>(View).FirstOrDefault();
                switch (selector)
                {
                    case ListBox listBox:
                        listBox.ScrollIntoView(selected);
                        break;
                    case DataGrid dataGrid:
                        dataGrid.ScrollIntoView(selected);
                        break;
                }
            });
        }

        /// <summary>The vertical offset of the view's scroll viewer (0 before the view shows).</summary>
        public double GetScrollPosition()
        {
            double position = 0;
            if (View != null)
            {
                Threading.Invoke(() => position = FindVisualChildren<ScrollViewer>(View).FirstOrDefault()?.VerticalOffset ?? 0);
            }

            return position;
        }

        /// <summary>Called when this view model becomes the main window's content.</summary>
        public virtual void OnActivated()
        {
            ApplyPendingScrollPosition();
            ShowSelectedGameDetails(false);
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is FrameworkElement element)
            {
                element.Loaded += (s, e) => ApplyPendingScrollPosition();

                // The theme's font keys are in the view's dictionaries (its Fonts.xaml), not in the application's.
                if (element.TryFindResource("DefaultFontSize") is double size)
                {
                    m_FontSize = size;
                }

                m_FontFamily = element.TryFindResource("DefaultFontFamily") as FontFamily;
                NotifyOfPropertyChange(() => FontLineHeight);
                if (element.FindName("Items") is ItemsControl items)
                {
                    items.ContextMenuOpening += OnItemsContextMenuOpening;
                    items.MouseDoubleClick += OnItemsMouseDoubleClick;
                }
            }
        }

        /// <summary>Adds a menu item to a context menu or a menu item; icon is a WpfResources image name, an ImageSource or a System.Drawing image.</summary>
        public static MenuItem AddMenuItem(ItemsControl parent, string header, object icon = null, string inputGestureText = null, bool isEnabled = true, RoutedEventHandler onClick = null, bool isChecked = false, bool isCheckable = false)
        {
            MenuItem menuItem = null;
            Threading.Invoke(() =>
            {
                menuItem = new MenuItem
                {
                    Header = header,
                    IsEnabled = isEnabled,
                    IsCheckable = isCheckable,
                    IsChecked = isChecked,
                    InputGestureText = inputGestureText ?? string.Empty
                };

                var image = GetIconSource(icon);
                if (image != null)
                {
                    menuItem.Icon = new Image { Source = image, Width = 16, Height = 16 };
                }

                if (onClick != null)
                {
                    menuItem.Click += onClick;
                }

                parent?.Items.Add(menuItem);
            });

            return menuItem;
        }

        protected abstract ItemViewModelBase CreateItem(Game game, bool selected);

        protected override void Dispose(bool disposing)
        {
            if (!disposed && disposing)
            {
                foreach (var item in Items)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                    item.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>The picture of an icon: a WpfResources image name, an ImageSource or a System.Drawing image; null when there is none.</summary>
        internal static ImageSource GetIconSource(object icon)
        {
            try
            {
                switch (icon)
                {
                    case ImageSource source:
                        return source;
                    case System.Drawing.Bitmap bitmap:
                        return ImageProcessor.BuildSourceFromBitmap(bitmap);
                    case System.Drawing.Image image:
                        using (var bitmap = new System.Drawing.Bitmap(image))
                        {
                            return ImageProcessor.BuildSourceFromBitmap(bitmap);
                        }
                    case string name when !string.IsNullOrWhiteSpace(name):
                        return new BitmapImage(new Uri("pack://application:,,,/WpfResources/" + name));
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
                return null;
            }
        }

        private void ApplyPendingScrollPosition()
        {
            if (m_PendingScrollPosition == null || View == null)
            {
                return;
            }

            var scrollViewer = FindVisualChildren<ScrollViewer>(View).FirstOrDefault();
            if (scrollViewer == null)
            {
                return;
            }

            scrollViewer.ScrollToVerticalOffset(m_PendingScrollPosition.Value);
            m_PendingScrollPosition = null;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_SuppressSelectionEvents || e.PropertyName != nameof(ItemViewModelBase.IsSelected) || m_SelectionChangePending)
            {
                return;
            }

            // A click or a range selection changes many items at once: handle them together.
            m_SelectionChangePending = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                m_SelectionChangePending = false;
                OnSelectionChanged();
            }), DispatcherPriority.Input);
        }

        private void OnSelectionChanged(bool refreshDetails = false)
        {
            if (disposed)
            {
                return;
            }

            App.MainViewModel?.ControlsViewModel?.SelectionChanged(SelectedItems);
            ShowSelectedGameDetails(refreshDetails);
            if (Root.DataManager.Settings.BackgroundBoxArt == true)
                App.MainViewModel?.UpdateContentBackgroundImage();
        }
    }
}
