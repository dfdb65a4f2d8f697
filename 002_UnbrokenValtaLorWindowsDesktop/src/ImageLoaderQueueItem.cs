/*
 * Holds one ImageLoader request: the image path, the callback that receives the loaded bitmap or
 * null, and the blur radius. ImagePath is the only settable member, because ImageLoader replaces
 * it with the blurred temp file's path before decoding.
 */
using System;
using System.Windows.Media.Imaging;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public class ImageLoaderQueueItem
    {
        private string _imagePath;
        private readonly Action<BitmapSource> _onLoadedAction;
        private readonly int _blurRadius;

        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        public Action<BitmapSource> OnLoadedAction
        {
            get { return _onLoadedAction; }
        }

        public int BlurRadius
        {
            get { return _blurRadius; }
        }

        public ImageLoaderQueueItem(string imagePath, Action<BitmapSource> onLoadedAction, int blurRadius)
        {
            ImagePath = imagePath;
            _onLoadedAction = onLoadedAction;
            _blurRadius = blurRadius;
        }
    }
}
