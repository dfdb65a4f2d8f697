// Stand-in for Shipwreck.Phash (served by no registry here): computes a DCT-based perceptual hash and compares two hashes.
using System;

namespace Shipwreck.Phash
{
	public static class ImagePhash
	{
		private const int Size = 32;
		private const int Low = 8;

		/// <summary>Scales the image to 32x32, takes its 2-D DCT and keeps the 8x8 lowest frequencies but the DC term.</summary>
		public static Digest ComputeDigest(ByteImage image)
		{
			var small = Scale(image);
			var coefficients = new double[Low * Low - 1];
			var n = 0;
			for (var v = 0; v < Low; v++)
			{
				for (var u = 0; u < Low; u++)
				{
					if (u == 0 && v == 0)
					{
						continue;
					}

					var sum = 0.0;
					for (var y = 0; y < Size; y++)
					{
						for (var x = 0; x < Size; x++)
						{
							sum += small[y, x] * Math.Cos((2 * x + 1) * u * Math.PI / (2 * Size)) * Math.Cos((2 * y + 1) * v * Math.PI / (2 * Size));
						}
					}

					coefficients[n++] = sum;
				}
			}

			return new Digest(coefficients);
		}

		/// <summary>Pearson correlation of the two coefficient vectors: 1 for the same picture, near 0 for unrelated ones.</summary>
		public static double GetCrossCorrelation(Digest x, Digest y)
		{
			var a = x.Coefficients;
			var b = y.Coefficients;
			double meanA = 0, meanB = 0;
			for (var i = 0; i < a.Length; i++)
			{
				meanA += a[i];
				meanB += b[i];
			}

			meanA /= a.Length;
			meanB /= b.Length;
			double ab = 0, aa = 0, bb = 0;
			for (var i = 0; i < a.Length; i++)
			{
				ab += (a[i] - meanA) * (b[i] - meanB);
				aa += (a[i] - meanA) * (a[i] - meanA);
				bb += (b[i] - meanB) * (b[i] - meanB);
			}

			if (aa == 0 || bb == 0)
			{
				return aa == bb ? 1 : 0;
			}

			return ab / Math.Sqrt(aa * bb);
		}

		// Box-averages the image down (or samples it up) to Size x Size.
		private static double[,] Scale(ByteImage image)
		{
			var result = new double[Size, Size];
			for (var y = 0; y < Size; y++)
			{
				var y0 = y * image.Height / Size;
				var y1 = Math.Max(y0 + 1, (y + 1) * image.Height / Size);
				for (var x = 0; x < Size; x++)
				{
					var x0 = x * image.Width / Size;
					var x1 = Math.Max(x0 + 1, (x + 1) * image.Width / Size);
					double sum = 0;
					for (var yy = y0; yy < y1; yy++)
					{
						for (var xx = x0; xx < x1; xx++)
						{
							sum += image[xx, yy];
						}
					}

					result[y, x] = sum / ((y1 - y0) * (x1 - x0));
				}
			}

			return result;
		}
	}
}
