/*
 * View model for one game box in a box grid: it turns display settings from
 * Root.DataManager.Settings and App.MainViewModel into bindable layout values and sizes the item's
 * visual children once its image arrives. The first read of ZoomEnabled queues the item with
 * BoxImageCache, and the result comes back through SetImage. SetImage finds elements inside the
 * item's ListViewItem container, sizes them, records the outer height through ItemHeight and
 * caches box sizes in the parent's CachedSizes, keyed by game id. Fitted sizes of loaded images go
 * into static lists shared by every instance, and boxes with missing images take their averages.
 * Hover icon states are worked out at most once, on the first mouse enter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class BoxItemViewModel : ItemViewModelBase
    {
        /// <summary>
        /// The static size lists are created only if absent, so instances share one pair until
        /// ResetWidthsAndHeights replaces it. The text-only layout starts visible until SetImage
        /// learns whether the image is missing.
        /// </summary>
        public BoxItemViewModel(Data.Game game, bool selected, BoxesContentViewModel parentModel, Visibility imageTextBorderVisibility) : base(game)
        {
            IsSelected = selected;

            _Parent = parentModel;
            m_BoxTextOnlyVisibility = Visibility.Visible;
            m_ImageTextBorderVisibility = imageTextBorderVisibility;

            if (s_DynamicWidths == null)
            {
                s_DynamicWidths = new List<double>();
            }
            if (s_DynamicHeights == null)
            {
                s_DynamicHeights = new List<double>();
            }
        }

        #region Data
        /// <summary>
        /// Owner of CachedSizes, BoxChildSize and ListView. Dispose sets it to null, after which
        /// ItemHeight always uses the fixed-size formula.
        /// </summary>
        private BoxesContentViewModel _Parent;
        private SolidColorBrush m_BackgroundBrush;
        private bool m_ZoomEnabled, m_FlipEnabled, m_PlayMusicEnabled;
        /// <summary>
        /// Set on the first qualifying mouse enter so the hover icon states are queued for
        /// computation at most once per item.
        /// </summary>
        private bool m_AttemptedResetGameOptions;
        /// <summary>
        /// Null until SetImage assigns ItemHeight; the value includes the top and bottom margins.
        /// </summary>
        private double? m_TotalHeight;
        /// <summary>
        /// With dynamic sizing the height comes from, in order: the value SetImage stored, this
        /// game's cached size, the most common cached size, then a share of the parent's child
        /// size. Cached sizes hold the bare box height without margins.
        /// </summary>
        public double ItemHeight
        {
            get
            {
                if (_Parent != null && Root.DataManager.Settings.DynamicBoxSizing)
                {
                    if (m_TotalHeight != null)
                    {
                        return m_TotalHeight.Value;
                    }

                    Size cachedSize = default;
                    if (!string.IsNullOrWhiteSpace(Game?.Id) && _Parent?.CachedSizes?.TryGetValue(Game.Id, out cachedSize) == true)
                    {
                        return cachedSize.Height;
                    }

                    // Picks the most frequent cached size; a tie goes to the first such group in
                    // enumeration order. Example: sizes (100,150), (100,150), (120,90) give 150.
                    if (_Parent?.CachedSizes?.Values.ToList() is { Count: > 0 } values)
                    {
                        var groups = values.GroupBy(v => v);
                        var maxCount = groups.Max(g => g.Count());
                        return groups.First(g => g.Count() == maxCount).Key.Height;
                    }

                    // Half the usable child height plus margins. Example: child height 410 with a
                    // vertical spacing of 10 gives (410 - 10 - 0 - 10) / 2 + 10 = 205.
                    return (_Parent.BoxChildSize.Height - 10 - Margin.Top - Margin.Bottom) / 2 + Margin.Top + Margin.Bottom;
                }

                // Fixed sizing scales with BoxSize. Example: 0.2 gives 1450 * 0.2 + 110 = 400.
                return 1450 * App.MainViewModel.BoxSize + 110;
            }
            // Notifies even when the value is unchanged.
            set
            {
                m_TotalHeight = value;
                NotifyOfPropertyChange(() => ItemHeight);
            }
        }
        private bool m_ImageSet;

        public bool ImageSet
        {
            get => m_ImageSet;
            private set => m_ImageSet = value;
        }

        private Visibility m_ImageTextBorderVisibility;
        public Visibility ImageTextBorderVisibility
        {
            get => m_ImageTextBorderVisibility;
            set
            {
                if (value == m_ImageTextBorderVisibility)
                {
                    return;
                }

                m_ImageTextBorderVisibility = value;
                NotifyOfPropertyChange(() => ImageTextBorderVisibility);
            }
        }

        private Visibility m_BoxTextOnlyVisibility;
        public Visibility BoxTextOnlyVisibility
        {
            get => m_BoxTextOnlyVisibility;
            set
            {
                if (value == m_BoxTextOnlyVisibility)
                {
                    return;
                }

                m_BoxTextOnlyVisibility = value;
                NotifyOfPropertyChange(() => BoxTextOnlyVisibility);
            }
        }

        public Visibility SeparatorVisibility => Visibility.Collapsed;

        public Visibility BoxVisibility => Visibility.Visible;

        /// <summary>
        /// Shadows show at a quarter opacity when enabled and are fully transparent otherwise.
        /// </summary>
        public double DropShadowOpacity => Root.DataManager.Settings.EnableBoxShadows ? 0.25 : 0.0;

        public int TextOutlineThickness => Root.DataManager.Settings.BoxTextOutlineThickness;

        /// <summary>
        /// Integer division, so a thickness of 3 gives 1 for the subline.
        /// </summary>
        public int SubTextOutlineThickness => Root.DataManager.Settings.BoxTextOutlineThickness / 2;

        /// <summary>
        /// Maps a 0–255 setting onto 0–1. Example: 128 gives about 0.502.
        /// </summary>
        public double TextOutlineOpacity => Root.DataManager.Settings.BoxTextOutlineOpacity / 255.0;

        public double BackgroundOpacity => Root.DataManager.Settings.BoxBackgroundOpacity / 255.0;

        /// <summary>
        /// With aligned text, the image row gets a fixed pixel height: box height minus spacing,
        /// double padding, 9 or 4 extra, and room for the text lines (one more line with a
        /// subline). Example: 400 - 10 - 4 - 10 - 9 - 16 * 3 = 319. Otherwise the row takes the
        /// remaining star space.
        /// </summary>
        public GridLength ImageRowHeight => Root.DataManager.Settings.BoxAlignText
            ? new GridLength(1450 * App.MainViewModel.BoxSize + 110
                             - Root.DataManager.Settings.NextBoxSpacingVertical
                             - Root.DataManager.Settings.GameTextSpacingVertical
                             - Root.DataManager.Settings.NextBoxPaddingVertical * 2
                             - (Root.DataManager.Settings.ShowSubline ? 9 : 4)
                             - (App.MainViewModel.ContentViewModel.FontLineHeight *
                                (Root.DataManager.Settings.ShowSubline
                                    ? Root.DataManager.Settings.NextBoxTextLines + 1
                                    : Root.DataManager.Settings.NextBoxTextLines)))
            : new GridLength(1, GridUnitType.Star);

        public HorizontalAlignment ImageHorizontalAlignment => HorizontalAlignment.Center;

        public VerticalAlignment ImageVerticalAlignment => Root.DataManager.Settings.BoxAlignText
            ? VerticalAlignment.Center
            : VerticalAlignment.Top;

        public Visibility OutlineVisibility => Root.DataManager.Settings.BoxTextOutlineOpacity == 0
            ? Visibility.Collapsed
            : Visibility.Visible;

        /// <summary>
        /// The subline outline needs both a nonzero outline opacity and a visible subline.
        /// </summary>
        public Visibility SublineOutlineVisibility => Root.DataManager.Settings.BoxTextOutlineOpacity > 0 && Root.DataManager.Settings.ShowSubline
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility SublineVisibility => Root.DataManager.Settings.ShowSubline
            ? Visibility.Visible
            : Visibility.Collapsed;

        public TextAlignment TextAlignment => Root.DataManager.Settings.CenterText
            ? TextAlignment.Center
            : TextAlignment.Left;

        public Visibility HoverIconsVisibility => App.MainViewModel.ShowGameIconsOnHover
            ? Visibility.Visible
            : Visibility.Collapsed;

        /// <summary>
        /// Only the left and bottom sides are nonzero, so Left + Right is the horizontal spacing
        /// and Top + Bottom the vertical spacing used throughout the sizing code.
        /// </summary>
        public Thickness Margin => new(
            Root.DataManager.Settings.NextBoxSpacingHorizontal,
            0,
            0,
            Root.DataManager.Settings.NextBoxSpacingVertical);

        /// <summary>
        /// 50 * BoxSize clamped to 2–10. Example: 0.1 gives 5, 0.3 gives 10 and 0.02 gives 2.
        /// </summary>
        public Thickness ButtonMargin => new(Math.Min(Math.Max(10 * App.MainViewModel.BoxSize / 0.2, 2), 10));

        public Thickness BorderPadding => new(Root.DataManager.Settings.NextBoxPaddingHorizontal, Root.DataManager.Settings.NextBoxPaddingVertical, Root.DataManager.Settings.NextBoxPaddingHorizontal, Root.DataManager.Settings.NextBoxPaddingVertical);

        /// <summary>
        /// The same padding as BorderPadding, but with 6 less at the bottom.
        /// </summary>
        public Thickness BorderPaddingSelected => new(Root.DataManager.Settings.NextBoxPaddingHorizontal, Root.DataManager.Settings.NextBoxPaddingVertical, Root.DataManager.Settings.NextBoxPaddingHorizontal, Root.DataManager.Settings.NextBoxPaddingVertical - 6);

        public Thickness TextMargin => new(0, Root.DataManager.Settings.NextBoxTextSpacingVertical, 0, 0);

        /// <summary>
        /// Caps the text block at NextBoxTextLines lines of the current font height.
        /// </summary>
        public double MaxTextHeight => App.MainViewModel.ContentViewModel.FontLineHeight * Root.DataManager.Settings.NextBoxTextLines;

        /// <summary>
        /// Reading this getter has a side effect: the first read queues the item for image loading.
        /// SetImage clears the flag when it finishes, so a later read queues the item again.
        /// </summary>
        public bool ZoomEnabled
        {
            get
            {
                if (!imageQueued)
                {
                    imageQueued = true;
                    BoxImageCache.Queue(this);
                }

                return m_ZoomEnabled;
            }
            set
            {
                if (value == m_ZoomEnabled)
                {
                    return;
                }

                m_ZoomEnabled = value;
                NotifyOfPropertyChange(() => ZoomEnabled);
            }
        }
        public bool FlipEnabled
        {
            get => m_FlipEnabled;
            set
            {
                if (value == m_FlipEnabled)
                {
                    return;
                }

                m_FlipEnabled = value;
                NotifyOfPropertyChange(() => FlipEnabled);
            }
        }
        public bool PlayMusicEnabled
        {
            get => m_PlayMusicEnabled;
            set
            {
                if (value == m_PlayMusicEnabled)
                {
                    return;
                }

                m_PlayMusicEnabled = value;
                NotifyOfPropertyChange(() => PlayMusicEnabled);
            }
        }

        /// <summary>
        /// Notifies on every assignment, including the same brush.
        /// </summary>
        public SolidColorBrush BackgroundBrush
        {
            get => m_BackgroundBrush;
            set
            {
                m_BackgroundBrush = value;
                NotifyOfPropertyChange(() => BackgroundBrush);
            }
        }

        /// <summary>
        /// Same formulas as the fallback that SetImage uses before any image has been measured; the
        /// height is half the usable child height.
        /// </summary>
        public double FallbackWidth => _Parent.BoxChildSize.Width - 10 - Margin.Left - Margin.Right;

        public double FallbackHeight => (_Parent.BoxChildSize.Height - 10 - Margin.Top - Margin.Bottom) / 2;

        /// <summary>
        /// Fitted widths and heights of every non-missing image laid out so far, across all
        /// instances; their averages size boxes whose image is missing.
        /// </summary>
        private static List<double> s_DynamicWidths;

        private static List<double> s_DynamicHeights;
        #endregion

        #region Actions
        /// <summary>
        /// Entry point for a loaded image. It lays out either a text-only box (isMissing) or an
        /// aspect-fitted image, then stores the outer height in ItemHeight.
        /// </summary>
        public override void SetImage(ImageSource source, Color backgroundColor, bool isMissing)
        {
            // Drops results for a disposed item, for a parent that is no longer the current
            // content view, or when there is no cache or game id to key sizes by.
            if (disposed || App.MainViewModel?.ContentViewModel != _Parent || _Parent?.CachedSizes == null || Game?.Id == null )
            {
                return;
            }

            if (contentImageDesired)
            {
                ContentImage = source;
            }

            BoxTextOnlyVisibility = isMissing ? Visibility.Visible : Visibility.Collapsed;

            // Works only when the item has a realized container. Otherwise only the queued flag is
            // cleared, so the next ZoomEnabled read requests the image again.
            if (_Parent.ListView?.ItemContainerGenerator.ContainerFromItem(this) is System.Windows.Controls.ListViewItem listViewItem)
            {
                var image = ViewModelBase.FindVisualChildren<System.Windows.Controls.Image>(listViewItem)?.FirstOrDefault();

                // The first Image in the container's visual tree gets the source, unless it is the
                // details or badge image.
                if (image != null
                    && image.Name != "DetailsImage"
                    && image.Name != "BadgeImage")
                {
                    image.Source = source;
                }

                if (isMissing)
                {
                    var border = ViewModelBase.FindVisualChildren<System.Windows.Controls.Border>(listViewItem).FirstOrDefault(b => b.Name == "TextOnlyBorder");

                    // Copies of the shared lists, so the averages below read a fixed snapshot.
                    var currentWidths = s_DynamicWidths?.ToList() ?? new List<double>();
                    var currentHeights = s_DynamicHeights?.ToList() ?? new List<double>();

                    // Once other images have been measured, a missing-image box takes their
                    // average size. Example: widths 200, 220 and heights 300, 280 give 210 × 290.
                    // The size is cached per game id, and TryGetValue comes first so Add never
                    // meets a duplicate key.
                    if (currentWidths.Count > 0 && currentHeights.Count > 0)
                    {
                        if (!_Parent.CachedSizes.TryGetValue(Game.Id, out Size size))
                        {
                            size = new Size(currentWidths.Average(), currentHeights.Average());
                            _Parent.CachedSizes.Add(Game.Id, size);
                        }

                        if (border != null)
                        {
                            border.Width = size.Width;
                            border.Height = size.Height;
                        }

                        var grid = ViewModelBase.FindVisualChildren<System.Windows.Controls.Grid>(listViewItem).FirstOrDefault(g => g.Name == "HoverIconsGrid");

                        if (grid != null)
                        {
                            grid.Width = size.Width;
                            grid.Height = size.Height;
                        }

                        // ItemHeight holds the outer height, so the margins are added to the box
                        // height.
                        ItemHeight = size.Height + Margin.Top + Margin.Bottom;
                        ImageSet = true;
                    }
                    else if (!disposed && _Parent != null)
                    {
                        // No images have been measured yet, so the size comes from the parent's
                        // child size. Example: 300 × 410 with spacing 10 gives a width of 300 - 10
                        // - 10 - 0 = 280 and a height of (410 - 10 - 0 - 10) / 2 = 195.
                        if (!_Parent.CachedSizes.TryGetValue(Game.Id, out var size2))
                        {
                            var width = _Parent.BoxChildSize.Width - 10 - Margin.Left - Margin.Right;
                            var height = (_Parent.BoxChildSize.Height - 10 - Margin.Top - Margin.Bottom) / 2;

                            size2 = new Size(width, height);

                            _Parent.CachedSizes.Add(Game.Id, size2);
                        }

                        if (border != null)
                        {
                            border.Width = size2.Width;
                            border.Height = size2.Height;
                        }

                        var grid = ViewModelBase.FindVisualChildren<System.Windows.Controls.Grid>(listViewItem).FirstOrDefault(g => g.Name == "HoverIconsGrid");

                        if (grid != null)
                        {
                            grid.Width = size2.Width;
                            grid.Height = size2.Height;
                        }

                        ItemHeight = size2.Height + Margin.Top + Margin.Bottom;
                        ImageSet = true;
                    }
                    else
                    {
                        imageQueued = false;
                        return;
                    }
                }
                else
                {
                    // Fits the image inside the box while keeping its aspect ratio; here the
                    // height bound is the full usable height, not half. Example: bounds 280 × 390
                    // and source 400 × 600 give a height of 420, over the bound, so the result is
                    // 260 × 390.
                    var maxWidth = _Parent.BoxChildSize.Width - 10 - Margin.Left - Margin.Right;
                    var maxHeight = _Parent.BoxChildSize.Height - 10 - Margin.Top - Margin.Bottom;

                    double actualHeight = maxWidth * source.Height / source.Width, actualWidth = maxWidth;

                    if (actualHeight > maxHeight)
                    {
                        actualHeight = maxHeight;
                        actualWidth = maxHeight * source.Width / source.Height;
                    }

                    // Records this fitted size for the missing-image averages.
                    s_DynamicWidths.Add(actualWidth);
                    s_DynamicHeights.Add(actualHeight);

                    ItemHeight = actualHeight + Margin.Top + Margin.Bottom;
                    ImageSet = true;

                    var grid = ViewModelBase.FindVisualChildren<System.Windows.Controls.Grid>(listViewItem).FirstOrDefault(g => g.Name == "HoverIconsGrid");

                    if (grid != null)
                    {
                        grid.Width = actualWidth;
                        grid.Height = actualHeight;
                    }

                    var imageBorder = ViewModelBase.FindVisualChildren<System.Windows.Controls.Border>(listViewItem).FirstOrDefault(b => b.Name == "ImageBorder");

                    if (imageBorder != null)
                    {
                        // The image is painted as the border's background at the fitted size.
                        imageBorder.Background = new ImageBrush { ImageSource = source };
                        imageBorder.Width = actualWidth;
                        imageBorder.Height = actualHeight;
                    }
                }

                // The background colour is applied only when a container was found.
                BackgroundBrush = new SolidColorBrush(backgroundColor);
                imageQueued = false;
                return;
            }

            imageQueued = false;
        }

        /// <summary>
        /// Details, Flip, Zoom and PlayMusic each select this item through the content view model
        /// and pass the matching action as a callback.
        /// </summary>
        public void Details()
        {
            App.MainViewModel.ContentViewModel.SelectItem(this, () => App.MainViewModel.ShowGameDetails = true);
        }
        public void Flip()
        {
            App.MainViewModel.ContentViewModel.SelectItem(this, () => MenuActions.FlipBoxMenuAction.Go());
        }
        public void Zoom()
        {
            App.MainViewModel.ContentViewModel.SelectItem(this, () => MenuActions.ViewImagesMenuAction.Go());
        }
        public void PlayMusic()
        {
            App.MainViewModel.ContentViewModel.SelectItem(this, () => MenuActions.PlayMusicMenuAction.Go());
        }
        /// <summary>
        /// Toggles the front or back side and queues the item with BoxImageCache again so a new
        /// image load follows.
        /// </summary>
        public void FlipBox()
        {
            Game!.ShowBack = !Game.ShowBack;
            BoxImageCache.Queue(this);
        }

        /// <summary>
        /// Does nothing when hover icons are off or have already been handled; otherwise it
        /// computes the icon states once, through Threading.Queue.
        /// </summary>
        public void OnIconsMouseEnter()
        {
            if (!App.MainViewModel.ShowGameIconsOnHover || m_AttemptedResetGameOptions)
            {
                return;
            }

            m_AttemptedResetGameOptions = true;
            Threading.Queue(UpdateHoverIconStates);
        }

        /// <summary>
        /// Discards all recorded measurements, so later missing-image boxes use the parent-based
        /// fallback until new images are measured.
        /// </summary>
        public static void ResetWidthsAndHeights()
        {
            s_DynamicWidths = new List<double>();
            s_DynamicHeights = new List<double>();
        }

        /// <summary>
        /// Clearing _Parent after base disposal makes ItemHeight use the fixed-size formula.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _Parent = null;
        }
        #endregion

        /// <summary>
        /// Each icon is enabled from the game's data: zoom if it has images, flip if it has back
        /// images, and music if it has a non-empty music path.
        /// </summary>
        private void UpdateHoverIconStates()
        {
            ZoomEnabled = Game.GetHasImages();
            FlipEnabled = Game.GetActualBackImages().Length != 0;
            PlayMusicEnabled = !string.IsNullOrEmpty(Game.GetMusicPath());
        }
    }
}
