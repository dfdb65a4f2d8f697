using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Conversions between System.Drawing pictures and WPF image sources, and picture scaling.
    /// </summary>
    public static class ImageProcessor
    {
        /// <summary>Makes a WPF image source from a bitmap (through PNG, so transparency is kept); the caller may freeze it.</summary>
        public static BitmapSource BuildSourceFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var source = new BitmapImage();
                source.BeginInit();
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.StreamSource = stream;
                source.EndInit();
                return source;
            }
        }

        /// <summary>
        /// Scales a picture to fit within maxWidth x maxHeight. With keepAspectRatio the picture keeps its
        /// proportions (it fits inside the box), otherwise it fills the box. Without enlarge a picture that
        /// already fits is returned as a same-size copy. Returns a new bitmap; null when there is no picture.
        /// </summary>
        public static Bitmap ScaleImage(Image image, int maxWidth, int maxHeight, bool keepAspectRatio, bool enlarge)
        {
            if (image == null || image.Width <= 0 || image.Height <= 0 || maxWidth <= 0 || maxHeight <= 0)
            {
                return null;
            }

            var size = GetScaledSize(image.Width, image.Height, maxWidth, maxHeight, keepAspectRatio, enlarge);
            var result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                using (var attributes = new ImageAttributes())
                {
                    // Keeps the edge pixels from blending with the transparent outside.
                    attributes.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, new Rectangle(0, 0, size.Width, size.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                }
            }

            return result;
        }

        internal static System.Drawing.Size GetScaledSize(int width, int height, int maxWidth, int maxHeight, bool keepAspectRatio, bool enlarge)
        {
            if (!enlarge && width <= maxWidth && height <= maxHeight)
            {
                return new System.Drawing.Size(width, height);
            }

            if (!keepAspectRatio)
            {
                return new System.Drawing.Size(enlarge ? maxWidth : Math.Min(width, maxWidth), enlarge ? maxHeight : Math.Min(height, maxHeight));
            }

            var ratio = Math.Min((double)maxWidth / width, (double)maxHeight / height);
            if (!enlarge)
            {
                ratio = Math.Min(ratio, 1.0);
            }

            return new System.Drawing.Size(Math.Max(1, (int)Math.Round(width * ratio)), Math.Max(1, (int)Math.Round(height * ratio)));
        }
    }
}
