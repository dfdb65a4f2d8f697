/*
 * Holds an image's path, byte size, pixel count and a perceptual hash digest taken from its
 * luminance, all read once when constructed.
 */
using System.Drawing;
using System.IO;
using Shipwreck.Phash;
using Shipwreck.Phash.Bitmaps;

namespace ImageDupeGrouper
{
	public class PhashedImage
	{
		public PhashedImage(string filePath)
		{
			FilePath = filePath;
			FileSize = new FileInfo(filePath).Length;

			// Disposing the bitmap releases the image file once reading is done.
			using (var bitmap = (Bitmap)Image.FromFile(filePath))
			{
				PixelCount = bitmap.Width * bitmap.Height;
				Phash = ImagePhash.ComputeDigest(bitmap.ToLuminanceImage());
			}
		}

		public string FilePath { get; }
		public Digest Phash { get; }
		public int PixelCount { get; }
		public long FileSize { get; }
	}
}
