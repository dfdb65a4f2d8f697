// Stand-in for Shipwreck.Phash.Bitmaps (served by no registry here): turns a System.Drawing bitmap into luminance values.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Shipwreck.Phash.Bitmaps
{
	public static class BitmapExtensions
	{
		public static ByteImage ToLuminanceImage(this Bitmap bitmap)
		{
			var width = bitmap.Width;
			var height = bitmap.Height;
			var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			var pixels = new byte[data.Stride * height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			bitmap.UnlockBits(data);

			var luminance = new byte[width * height];
			for (var y = 0; y < height; y++)
			{
				for (var x = 0; x < width; x++)
				{
					var i = y * data.Stride + x * 4;
					luminance[y * width + x] = (byte)((pixels[i + 2] * 299 + pixels[i + 1] * 587 + pixels[i] * 114) / 1000);
				}
			}

			return new ByteImage(width, height, luminance);
		}
	}
}
