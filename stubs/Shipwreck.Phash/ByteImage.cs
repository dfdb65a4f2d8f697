// Stand-in for Shipwreck.Phash (served by no registry here): the grey-scale image that the hash is computed from.
namespace Shipwreck.Phash
{
	public class ByteImage
	{
		public ByteImage(int width, int height, byte[] data)
		{
			Width = width;
			Height = height;
			Data = data;
		}

		public int Width { get; }
		public int Height { get; }

		/// <summary>Luminance values, row by row.</summary>
		public byte[] Data { get; }

		public byte this[int x, int y] => Data[y * Width + x];
	}
}
