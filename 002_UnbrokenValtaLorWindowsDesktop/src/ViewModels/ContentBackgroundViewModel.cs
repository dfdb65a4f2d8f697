/*
 * Supplies a background image, and optionally a clear-logo image, to a UserControl view, together
 * with layout settings derived from a single stretch flag. AttachView pushes the bitmaps straight
 * into Image elements instead of exposing them as properties, and Dispose drops the references to
 * them. The view's content can be an Image itself or a container that holds elements named Image
 * and ClearLogoImage.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Caliburn.Micro;
    using System.Web;
    using Unbroken.ValtaLor;
    using Unbroken.ValtaLor.Cloud;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Logging;
    using Unbroken.ValtaLor.Plugins;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop;
    using Unbroken.ValtaLor.Windows.Desktop.Commands;
    using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

    public class ContentBackgroundViewModel : ViewModelBase
    {
        private BitmapFrame _imageSource;

        private BitmapFrame _clearLogoImageSource;

        private readonly string _imagePath;

        private readonly Stretch _stretch;

        private readonly HorizontalAlignment _horizontalAlignment;

        private readonly VerticalAlignment _verticalAlignment;

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
        }

        public Stretch Stretch
        {
            get
            {
                return _stretch;
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return _horizontalAlignment;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
        }

        public ContentBackgroundViewModel(BitmapFrame imageSource, BitmapFrame clearLogoImageSource, string imagePath, bool stretchImage)
            : base()
        {
            _imageSource = imageSource;
            _clearLogoImageSource = clearLogoImageSource;
            _imagePath = imagePath;
            // When stretchImage is true, the image fills the area, is cropped to keep its aspect
            // ratio and is centred; when false, it is drawn at its natural size and anchored
            // top-left.
            _stretch = (stretchImage ? Stretch.UniformToFill : Stretch.None);
            _horizontalAlignment = (stretchImage ? HorizontalAlignment.Center : HorizontalAlignment.Left);
            _verticalAlignment = (stretchImage ? VerticalAlignment.Center : VerticalAlignment.Top);
        }

        public override void AttachView(object newView, object context = null)
        {
            base.AttachView(newView, context);
            // The cast requires the view to be a UserControl or null. When its content is itself
            // an Image, only the background is set and no clear logo is looked up.
            if (!(((UserControl)View)?.Content is Image image))
            {
                FrameworkElement frameworkElement = ((UserControl)View)?.Content as FrameworkElement;
                // A content that is null or is neither an Image nor a FrameworkElement leaves the
                // view untouched.
                if (frameworkElement is null)
                {
                    return;
                }
                image = (frameworkElement.FindName("Image") as Image);
                if (image is null)
                {
                    return;
                }
                // The logo is applied only when both the element and a bitmap exist. It is sized
                // to the bitmap's pixel dimensions, so a 400x150 logo gets a Width of 400 and a
                // Height of 150 in device-independent units.
                if (frameworkElement.FindName("ClearLogoImage") is Image clearLogoImage && _clearLogoImageSource != null)
                {
                    clearLogoImage.Source = _clearLogoImageSource;
                    clearLogoImage.Width = _clearLogoImageSource.PixelWidth;
                    clearLogoImage.Height = _clearLogoImageSource.PixelHeight;
                }
            }
            // Reached from both branches; a null _imageSource leaves the image empty.
            image.Source = _imageSource;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // A repeat call, or a call with disposing false, leaves the fields alone.
            if (this.disposed)
                return;
            if (!disposing)
                return;

            // Dropping these references lets the bitmaps be collected once the view releases them
            // too.
            this._imageSource     = null;
            this._clearLogoImageSource = null;
            
            this.disposed = true;
        }
    }
}
