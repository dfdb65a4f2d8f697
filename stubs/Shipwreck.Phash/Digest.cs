// Stand-in for Shipwreck.Phash (served by no registry here): the perceptual hash of one image.
namespace Shipwreck.Phash
{
	public class Digest
	{
		public Digest(double[] coefficients)
		{
			Coefficients = coefficients;
		}

		/// <summary>Low-frequency DCT coefficients of the image, without the mean (DC) term.</summary>
		public double[] Coefficients { get; }
	}
}
