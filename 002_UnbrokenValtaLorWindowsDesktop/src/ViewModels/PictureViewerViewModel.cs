/*
 * Drives a window that shows one image at a time from an ordered list of (file path, image type)
 * pairs, with previous/next navigation, a position label and an optional fullscreen mode. Most
 * constructors fill that list from a game, chosen image types, ImageData entries or a caller's
 * list, then pick a start index. Two constructors show a single image source with an empty list
 * instead. ShowImage clamps the index, loads the file and raises notifications for every property
 * that depends on the index. Keyboard, mouse and fullscreen handling need AttachView to have
 * stored the window.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class PictureViewerViewModel : ViewModelBase
  {
    /// <summary>
    /// Key is the image file path and Value is the image type shown in DetailLabel; currentIndex
    /// indexes into this list.
    /// </summary>
    private readonly List<KeyValuePair<string, string>> images;
    private bool isFullscreen;
    private int currentIndex;
    private Window window;
    private Visibility controlsVisibility;
    private ImageSource currentImage;
    private readonly string windowTitle;

    public string CloseLabel => Strings.LabelCloseBare;

    public Visibility ControlsVisibility
    {
      get => this.controlsVisibility;
      // The setter raises no notification, so code that changes it after construction notifies
      // explicitly.
      private set => this.controlsVisibility = value;
    }

    public ImageSource CurrentImage
    {
      get => this.currentImage;
      private set => this.currentImage = value;
    }

    public string DetailLabel
    {
      get
      {
        // With 5 images and currentIndex 2, this formats 3, 5 and the type of the third entry.
        return this.images.Count == 0 ? string.Empty : string.Format(CultureInfo.CurrentCulture, Strings.LabelPictureViewerImageIndex, this.currentIndex + 1, this.images.Count, this.images[this.currentIndex].Value);
      }
    }

    public string FullscreenLabel => Strings.LabelFullscreen;

    /// <summary>
    /// Also false for an empty list, because 0 &lt; -1 fails.
    /// </summary>
    public bool NextEnabled => this.currentIndex < this.images.Count - 1;

    public string NextLabel => Strings.LabelNextImage;

    /// <summary>
    /// With an empty list currentIndex stays 0, so this is false.
    /// </summary>
    public bool PreviousEnabled => this.currentIndex != 0;

    public string PreviousLabel => Strings.LabelPreviousImage;

    public string WindowTitle => this.windowTitle;

    /// <summary>
    /// Starts at the entry whose path exactly equals imageFilePath, or at the first entry if none
    /// matches.
    /// </summary>
    public PictureViewerViewModel(Game game, string imageFilePath, bool fullscreen)
    {
      string label = Strings.LabelGameImages;
      string str = game?.Title ?? string.Empty;
      this.windowTitle = string.Format(label, (object) str);
      this.isFullscreen = fullscreen;
      this.ControlsVisibility = !fullscreen ? Visibility.Visible : Visibility.Hidden;
      this.images = new List<KeyValuePair<string, string>>();
      this.LoadAllImages(game);
      // Nullable so that finding no match can be told apart from a default pair.
      KeyValuePair<string, string>? match = null;
      foreach (KeyValuePair<string, string> keyValuePair in this.images)
      {
        if (!string.IsNullOrWhiteSpace(keyValuePair.Key) && keyValuePair.Key.Equals(imageFilePath))
        {
          match = keyValuePair;
          break;
        }
      }
      this.ShowImage(!match.HasValue ? 0 : this.images.IndexOf(match.Value));
    }

    /// <summary>
    /// game must not be null whenever imageTypes has entries, since LoadImages calls
    /// game.GetImageFilePaths without a null check.
    /// </summary>
    public PictureViewerViewModel(IEnumerable<string> imageTypes, Game game, bool fullscreen)
    {
      this.windowTitle = string.Format(Strings.LabelGameImages, (object) (game != null ? game.Title : (string) null) ?? string.Empty);
      this.isFullscreen = fullscreen;
      this.ControlsVisibility = fullscreen ? Visibility.Hidden : Visibility.Visible;
      this.images = new List<KeyValuePair<string, string>>();
      this.LoadImages(game, imageTypes);
      this.ShowImage(0);
    }

    /// <summary>
    /// Always fullscreen. A null imageData gives an empty list, so ShowImage does nothing and
    /// CurrentImage stays null.
    /// </summary>
    public PictureViewerViewModel(List<ImageData> imageData, string imageFilePath)
    {
      this.windowTitle = string.Empty;
      this.isFullscreen = true;
      this.ControlsVisibility = Visibility.Hidden;
      this.images = new List<KeyValuePair<string, string>>();
      this.LoadImageData(imageData);
      KeyValuePair<string, string>? match = null;
      foreach (KeyValuePair<string, string> keyValuePair in this.images)
      {
        if (!string.IsNullOrWhiteSpace(keyValuePair.Key) && keyValuePair.Key.Equals(imageFilePath))
        {
          match = keyValuePair;
          break;
        }
      }
      this.ShowImage(!match.HasValue ? 0 : this.images.IndexOf(match.Value));
    }

    /// <summary>
    /// Shows one image with no list, so navigation does nothing and both NextEnabled and
    /// PreviousEnabled are false.
    /// </summary>
    public PictureViewerViewModel(Image image)
    {
      this.windowTitle = string.Empty;
      this.isFullscreen = true;
      this.ControlsVisibility = Visibility.Hidden;
      this.CurrentImage = image?.Source;
      this.images = new List<KeyValuePair<string, string>>();
    }

    public PictureViewerViewModel(ImageSource image)
    {
      this.windowTitle = string.Empty;
      this.isFullscreen = true;
      this.ControlsVisibility = Visibility.Hidden;
      this.CurrentImage = image;
      this.images = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Keeps a reference to the caller's list, so later changes to it affect navigation.
    /// windowTitle is left null here.
    /// </summary>
    public PictureViewerViewModel(
      List<KeyValuePair<string, string>> filePaths,
      int selectedIndex)
    {
      this.images = filePaths;
      this.isFullscreen = true;
      this.ControlsVisibility = Visibility.Hidden;
      this.ShowImage(selectedIndex);
    }

    public override void AttachView(object view, object context = null)
    {
      base.AttachView(view, context);
      // Only the first window is wired, so a repeated attach adds no second set of handlers.
      if (this.window != null)
        return;
      this.window = view as Window;
      if (this.window == null)
        return;
      this.window.PreviewMouseWheel += new MouseWheelEventHandler(this.OnPreviewMouseWheel);
      this.window.PreviewKeyDown += new KeyEventHandler(this.OnPreviewKeyDown);
      this.window.PreviewMouseDown += new MouseButtonEventHandler(this.OnPreviewMouseDown);
      // Windowed mode stops here. Fullscreen blackens the ImageGrid, maximizes without a border
      // and turns Hidden controls into Collapsed.
      if (!this.isFullscreen)
        return;
      if (LogicalTreeHelper.FindLogicalNode(this.window, "ImageGrid") is Grid grid)
        grid.Background = new SolidColorBrush(Colors.Black);
      this.window.WindowState = WindowState.Maximized;
      this.window.WindowStyle = WindowStyle.None;
      this.ControlsVisibility = Visibility.Collapsed;
      this.NotifyOfPropertyChange<Visibility>(() => this.ControlsVisibility);
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Ignores key-up events.
      if (!e.IsDown)
        return;
      Key key = e.Key;
      if (key == Key.Escape)
      {
        e.Handled = true;
        this.Close();
      }
      else if (key == Key.Up || key == Key.Left)
      {
        e.Handled = true;
        this.PreviousImage();
      }
      else if (key == Key.Down || key == Key.Right)
      {
        e.Handled = true;
        this.NextImage();
      }
      else
      {
        // Any other key closes the viewer only while it is maximized; in a normal window the key
        // passes through.
        if (this.window.WindowState != WindowState.Maximized)
          return;
        e.Handled = true;
        this.Close();
      }
    }

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Any mouse button closes the viewer, but only in fullscreen mode.
      if (this.window == null || !this.isFullscreen)
        return;
      e.Handled = true;
      this.Close();
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // A positive delta (wheel up) goes back and a negative or zero delta goes forward. ShowImage
      // clamps at both ends.
      if (e.Delta > 0)
        this.PreviousImage();
      else
        this.NextImage();
      e.Handled = true;
    }

    public void Close()
    {
      // Exceptions raised while closing are swallowed.
      try
      {
        this.window?.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Unlike AttachView, this needs window to be set, or it throws when it sets WindowStyle.
    /// </summary>
    public void GoFullscreen()
    {
      this.isFullscreen = true;
      if (LogicalTreeHelper.FindLogicalNode(this.window, "ImageGrid") is Grid grid)
        grid.Background = new SolidColorBrush(Colors.Black);
      this.window.WindowStyle = WindowStyle.None;
      this.window.WindowState = WindowState.Maximized;
      this.ControlsVisibility = Visibility.Collapsed;
      this.NotifyOfPropertyChange<Visibility>(() => this.ControlsVisibility);
    }

    private void LoadAllImages(Game game)
    {
      this.images.Clear();
      if (game == null)
        return;
      // Images are grouped by type, in the order ImageTypes.GetList returns them.
      foreach (string imageType in ImageTypes.GetList())
      {
        foreach (string imageFilePath in game.GetImageFilePaths(imageType, false, false))
          this.images.Add(new KeyValuePair<string, string>(imageFilePath, imageType));
      }
    }

    private void LoadImageData(List<ImageData> imageData)
    {
      this.images.Clear();
      if (imageData == null)
        return;
      foreach (ImageData data in imageData)
        this.images.Add(new KeyValuePair<string, string>(data.Path, data.ImageType));
    }

    private void LoadImages(Game game, IEnumerable<string> imageTypes)
    {
      this.images.Clear();
      foreach (string imageType in imageTypes)
      {
        foreach (string imageFilePath in game.GetImageFilePaths(imageType, false, false))
          this.images.Add(new KeyValuePair<string, string>(imageFilePath, imageType));
      }
    }

    public void NextImage()
    {
      if (this.images.Count == 0)
        return;
      // ShowImage clamps past the end, so at the last image this reloads the same file.
      this.ShowImage(this.currentIndex + 1);
    }

    public void PreviousImage()
    {
      if (this.images.Count == 0)
        return;
      this.ShowImage(this.currentIndex - 1);
    }

    private void ShowImage(int index)
    {
      if (this.images.Count == 0)
        return;
      // With 4 images, index -1 becomes 0 and index 7 becomes 3.
      this.currentIndex = index < 0 ? 0 : (index >= this.images.Count ? this.images.Count - 1 : index);
      BitmapImage bitmapImage = new BitmapImage();
      bitmapImage.BeginInit();
      // OnLoad reads the whole file during EndInit so the file is not kept open. IgnoreImageCache
      // forces a fresh read even if the same path was loaded before.
      bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
      bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
      // Key must be an absolute path or URI, since new Uri throws on a relative string.
      bitmapImage.UriSource = new Uri(this.images[this.currentIndex].Key);
      bitmapImage.EndInit();
      // Freezing makes the bitmap immutable, so it can be used from other threads.
      bitmapImage.Freeze();
      this.CurrentImage = bitmapImage;
      // All four values depend on currentIndex, so each is refreshed after every move.
      this.NotifyOfPropertyChange<ImageSource>(() => this.CurrentImage);
      this.NotifyOfPropertyChange<string>(() => this.DetailLabel);
      this.NotifyOfPropertyChange<bool>(() => this.NextEnabled);
      this.NotifyOfPropertyChange<bool>(() => this.PreviousEnabled);
    }
  }
}
