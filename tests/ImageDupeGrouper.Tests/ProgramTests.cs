using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace ImageDupeGrouper.Tests
{
	public class ProgramTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ImageDupeGrouperTests-" + Guid.NewGuid().ToString("N"));

		public ProgramTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		// A scene of shapes; "other" draws a different scene.
		private string MakeImage(string name, int size, bool other, ImageFormat format)
		{
			var path = Path.Combine(folder, name);
			using (var bitmap = new Bitmap(size, size))
			using (var graphics = Graphics.FromImage(bitmap))
			{
				graphics.ScaleTransform(size / 100f, size / 100f);
				graphics.Clear(Color.White);
				if (other)
				{
					graphics.FillRectangle(Brushes.Black, 0, 0, 100, 30);
					graphics.FillEllipse(Brushes.DarkBlue, 60, 50, 35, 45);
				}
				else
				{
					graphics.FillEllipse(Brushes.DarkRed, 10, 10, 50, 50);
					graphics.FillRectangle(Brushes.Black, 55, 55, 40, 40);
					graphics.FillRectangle(Brushes.Gray, 5, 70, 30, 25);
				}

				bitmap.Save(path, format);
			}

			return path;
		}

		[Fact]
		public void Main_PrintsGroupsOfLookAlikes_BestCopyFirst_BlankLineAfterEach()
		{
			var small = MakeImage("small.png", 64, false, ImageFormat.Png);
			var large = MakeImage("large.png", 200, false, ImageFormat.Png);
			var different = MakeImage("different.png", 64, true, ImageFormat.Png);
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			try
			{
				Program.Main(new[] { "0.9", small, different, large });
			}
			finally
			{
				Console.SetOut(stdout);
			}

			var groups = output.ToString().Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.None);
			Assert.Equal("", groups.Last());
			var printed = groups.Take(groups.Length - 1).Select(g => g.Split('\n')).ToList();
			Assert.Equal(2, printed.Count);
			Assert.Contains(new[] { large, small }, printed);
			Assert.Contains(new[] { different }, printed);
		}

		[Fact]
		public void Main_PutsTheLargerFileFirst_WhenCopiesHaveTheSamePixelCount()
		{
			var bitmapCopy = MakeImage("copy.bmp", 100, false, ImageFormat.Bmp);
			var pngCopy = MakeImage("copy.png", 100, false, ImageFormat.Png);
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			try
			{
				Program.Main(new[] { "0.9", bitmapCopy, pngCopy });
			}
			finally
			{
				Console.SetOut(stdout);
			}

			Assert.Equal(bitmapCopy + "\n" + pngCopy + "\n\n", output.ToString().Replace("\r", ""));
		}
	}
}
