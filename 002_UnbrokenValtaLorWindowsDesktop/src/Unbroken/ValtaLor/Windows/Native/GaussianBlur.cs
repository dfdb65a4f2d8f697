using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Unbroken.ValtaLor.Windows.Native
{
    /// <summary>
    /// Blurs a bitmap (the blurred backgrounds of ImageLoader): a Gaussian blur approximated by three
    /// box blurs per direction, on a 32-bit ARGB copy of the picture taken when the blurrer is made.
    /// </summary>
    public class GaussianBlur
    {
        private readonly int[] _alpha;
        private readonly int[] _red;
        private readonly int[] _green;
        private readonly int[] _blue;
        private readonly int _width;
        private readonly int _height;

        public GaussianBlur(Bitmap image)
        {
            _width = image.Width;
            _height = image.Height;
            var size = _width * _height;
            _alpha = new int[size];
            _red = new int[size];
            _green = new int[size];
            _blue = new int[size];

            var pixels = new int[size];
            using (var copy = new Bitmap(_width, _height, PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(copy))
                {
                    graphics.DrawImage(image, new Rectangle(0, 0, _width, _height));
                }

                var data = copy.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (var y = 0; y < _height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * _width, _width);
                    }
                }
                finally
                {
                    copy.UnlockBits(data);
                }
            }

            for (var i = 0; i < size; i++)
            {
                var pixel = pixels[i];
                _alpha[i] = (pixel >> 24) & 0xff;
                _red[i] = (pixel >> 16) & 0xff;
                _green[i] = (pixel >> 8) & 0xff;
                _blue[i] = pixel & 0xff;
            }
        }

        /// <summary>Returns a new bitmap, the picture blurred with the given radius (0 or less: an unblurred copy).</summary>
        public Bitmap Process(int radius)
        {
            var size = _width * _height;
            var channels = new[] { (int[])_alpha.Clone(), (int[])_red.Clone(), (int[])_green.Clone(), (int[])_blue.Clone() };

            if (radius > 0)
            {
                var boxes = BoxSizes(radius, 3);
                var scratch = new int[size];
                foreach (var channel in channels)
                {
                    foreach (var box in boxes)
                    {
                        var boxRadius = (box - 1) / 2;
                        BlurHorizontal(channel, scratch, boxRadius);
                        BlurVertical(scratch, channel, boxRadius);
                    }
                }
            }

            var pixels = new int[size];
            for (var i = 0; i < size; i++)
            {
                pixels[i] = (channels[0][i] << 24) | (channels[1][i] << 16) | (channels[2][i] << 8) | channels[3][i];
            }

            var result = new Bitmap(_width, _height, PixelFormat.Format32bppArgb);
            var data = result.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (var y = 0; y < _height; y++)
                {
                    Marshal.Copy(pixels, y * _width, data.Scan0 + y * data.Stride, _width);
                }
            }
            finally
            {
                result.UnlockBits(data);
            }

            return result;
        }

        // Widths of the n box blurs whose sequence approximates a Gaussian of standard deviation sigma.
        private static int[] BoxSizes(double sigma, int n)
        {
            var idealWidth = Math.Sqrt(12 * sigma * sigma / n + 1);
            var lower = (int)Math.Floor(idealWidth);
            if (lower % 2 == 0)
            {
                lower--;
            }

            var upper = lower + 2;
            var idealCount = (12 * sigma * sigma - n * lower * lower - 4 * n * lower - 3 * n) / (-4 * lower - 4);
            var count = (int)Math.Round(idealCount);

            var sizes = new int[n];
            for (var i = 0; i < n; i++)
            {
                sizes[i] = i < count ? lower : upper;
            }

            return sizes;
        }

        private void BlurHorizontal(int[] source, int[] target, int radius)
        {
            for (var y = 0; y < _height; y++)
            {
                var row = y * _width;
                for (var x = 0; x < _width; x++)
                {
                    var sum = 0;
                    for (var k = -radius; k <= radius; k++)
                    {
                        sum += source[row + Clamp(x + k, _width)];
                    }

                    target[row + x] = sum / (2 * radius + 1);
                }
            }
        }

        private void BlurVertical(int[] source, int[] target, int radius)
        {
            for (var x = 0; x < _width; x++)
            {
                for (var y = 0; y < _height; y++)
                {
                    var sum = 0;
                    for (var k = -radius; k <= radius; k++)
                    {
                        sum += source[Clamp(y + k, _height) * _width + x];
                    }

                    target[y * _width + x] = sum / (2 * radius + 1);
                }
            }
        }

        private static int Clamp(int value, int length) => value < 0 ? 0 : value >= length ? length - 1 : value;
    }
}
