using System.Drawing;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Native;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class ImageProcessingTests
    {
        [Fact]
        public void ScaleImageFitsInsideTheBoxKeepingProportionsAndNeverEnlarges()
        {
            using (var wide = new Bitmap(600, 300))
            using (var scaled = ImageProcessor.ScaleImage(wide, 300, 300, true, false))
            {
                Assert.Equal(new Size(300, 150), scaled.Size);
            }

            using (var small = new Bitmap(100, 50))
            using (var kept = ImageProcessor.ScaleImage(small, 300, 300, true, false))
            using (var enlarged = ImageProcessor.ScaleImage(small, 300, 300, true, true))
            {
                Assert.Equal(new Size(100, 50), kept.Size);
                Assert.Equal(new Size(300, 150), enlarged.Size);
            }
        }

        [Fact]
        public void GaussianBlurSpreadsAnEdgeAndKeepsFlatAreas()
        {
            using (var image = new Bitmap(40, 10))
            {
                for (var x = 0; x < 40; x++)
                    for (var y = 0; y < 10; y++)
                        image.SetPixel(x, y, x < 20 ? Color.Black : Color.White);

                using (var blurred = new GaussianBlur(image).Process(4))
                {
                    Assert.Equal(40, blurred.Width);
                    Assert.Equal(0, blurred.GetPixel(0, 5).R);
                    Assert.Equal(255, blurred.GetPixel(39, 5).R);
                    var left = blurred.GetPixel(19, 5).R;
                    var right = blurred.GetPixel(20, 5).R;
                    Assert.InRange(left, 1, 254);
                    Assert.InRange(right, 1, 254);
                    Assert.True(left < right);
                }
            }
        }
    }
}
