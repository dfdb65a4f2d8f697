/*
 * Groups visually similar image files and prints each group. The first argument is a
 * cross-correlation threshold and the rest are paths. Each image joins the first group found that
 * has any member correlating at or above the threshold, or else starts its own group.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using Shipwreck.Phash;

namespace ImageDupeGrouper
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// The invariant culture makes "0.9" parse the same way under any locale.
			var similarity = float.Parse(args[0], CultureInfo.InvariantCulture);

			var filePaths = new ConcurrentBag<string>();

			for (var i = 1; i < args.Length; i++)
			{
				filePaths.Add(args[i]);
			}

			var phashedImages = new ConcurrentBag<PhashedImage>();
			foreach (var filePath in filePaths)
			{
				phashedImages.Add(new PhashedImage(filePath));
			}

			var groups = new ConcurrentBag<ConcurrentBag<PhashedImage>>();

			foreach (var phashedImage in phashedImages)
			{
				var groupFound = false;
				foreach (var group in groups)
				{
					foreach (var member in group)
					{
						// One matching member is enough, so a group can chain together images that
						// are only loosely similar to each other.
						if (ImagePhash.GetCrossCorrelation(phashedImage.Phash, member.Phash) >= similarity)
						{
							group.Add(phashedImage);
							groupFound = true;
							break;
						}
					}

					if (groupFound)
					{
						break;
					}
				}

				if (!groupFound)
				{
					groups.Add(new ConcurrentBag<PhashedImage> { phashedImage });
				}
			}

			foreach (var group in groups)
			{
				// The largest pixel count comes first, with ties going to the larger file size.
				foreach (var image in group.OrderByDescending(i => i.PixelCount).ThenByDescending(i => i.FileSize))
				{
					Console.WriteLine(image.FilePath);
				}

				Console.WriteLine();
			}
		}
	}
}
